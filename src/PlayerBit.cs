/*
 * While active, moves the player in its local x-y plane from the Horizontal and Vertical input
 * axes, holding its local z at the spawn point's. Hitting an Obstacle plays an effect and sends it
 * back to spawn. Hitting a Target sets the finished flag and respawns, after which further hits
 * are ignored until ToggleActive clears the flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerBit : MonoBehaviour
{
    [SerializeField]
    private float velocity = 15;
    [SerializeField]
    private GameObject hitAnimation;
    [SerializeField]
    private float fxScale = 2.5f;
    [SerializeField]
    private Transform spawnPoint;

    private bool isActive;
    private bool isFinished;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive)
        {
            Vector3 move = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0);
            move *= velocity;
            move *= Time.deltaTime;

            // Input is scaled to velocity units per second, then rotated into world space by the
            // player's orientation before the CharacterController applies it.
            move = transform.TransformDirection(move);
            transform.GetComponent<CharacterController>().Move(move);

            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, spawnPoint.localPosition.z);
        }
        
    }

    private void Respawn()
    {
        // Only local positions are copied, so the spawn point must share the player's parent for
        // this to land on it.
        transform.localPosition = spawnPoint.localPosition;
    }

    public void ToggleActive()
    {
        isActive = !isActive;
        isFinished = false;
        Respawn();
        Debug.Log("Player: " + isActive);
    }

    public bool IsFinished()
    {
        return isFinished;
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (!isFinished)
        {
            if (hit.transform.tag == "Obstacle")
            {
                GameObject fx = Instantiate(hitAnimation, hit.point, Quaternion.identity);
                fx.transform.LookAt(Camera.main.transform.position);
                fx.transform.localScale *= fxScale;
                Respawn();
            }
            else if (hit.transform.tag == "Target")
            {
                isFinished = true;
                Respawn();
                Debug.Log("Player: success");
            }
        }
        
    }
}
