using UnityEngine;

/// <summary>
/// Player for the ground challenge, moving in the X/Z plane at the spawn height.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    [SerializeField]
    private int hp = -1;
    [SerializeField]
    private float velocity = 5;
    [SerializeField]
    private GameObject hitAnimation;
    [SerializeField]
    private float fxScale = 2;
    [SerializeField]
    private float fxTime = 1;

    [SerializeField]
    private GameObject deathAnimation;
    [SerializeField]
    private Transform spawnPosition;

    private int hpCount;
    private float fxTimeCount;
    private bool isActive;
    private bool isFinished;

    // Start is called before the first frame update
    void Start()
    {
        hpCount = hp;
        fxTimeCount = fxTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive)
        {
            Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            move *= velocity;
            move *= Time.deltaTime;

            move = transform.TransformDirection(move);
            transform.GetComponent<CharacterController>().Move(move);

            // Y is pinned to the spawn height so the controller never climbs or falls off the
            // plane.
            transform.localPosition = new Vector3(transform.localPosition.x, spawnPosition.localPosition.y, transform.localPosition.z);
        }
        
    }

    private void Respawn()
    {
        // World position is used here, unlike PlayerBit which copies local position.
        transform.position = spawnPosition.position;
    }

    public void ToggleActive()
    {
        isActive = !isActive;
        isFinished = false;
        Respawn();
        Debug.Log("Player: " + isActive);
    }

    /// <summary>
    /// Called from WinControl when the player enters the goal trigger.
    /// </summary>
    public void TargetHit()
    {
        isFinished = true;
    }

    public bool IsFinished()
    {
        return isFinished;
    }

    /// <summary>
    /// Controller hits fire every frame while touching, so the wall effect is throttled by fxTime.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.collider.tag == "Wall")
        {
            // Each hit counts down from hp; the hit that finds the count at 0 respawns and the
            // count starts again from hp (the decrement below takes hp + 1 down to hp). A negative
            // hp, the default -1, never reaches 0 and never resets the player.
            if (hpCount == 0)
            {
                hpCount = hp + 1;
                Respawn();
            }
            else
            {
                // Accumulates frame time only during contact; with fxTime 1 an effect appears at
                // most about once per second of wall contact.
                fxTimeCount += Time.deltaTime;
                if (fxTimeCount >= fxTime)
                {
                    GameObject fx = Instantiate(hitAnimation, hit.point, Quaternion.identity);
                    fx.transform.LookAt(Camera.main.transform.position);
                    fx.transform.localScale *= fxScale;
                    fxTimeCount = 0;
                }
            }
            hpCount--;
        }
    }
}
