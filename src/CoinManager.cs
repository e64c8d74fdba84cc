/*
 * Opens a door once this object has no children left. It spawns openDoorAnim at the door, turned
 * toward the main camera and scaled by fxScale, then destroys the door.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    [SerializeField]
    private Transform door;
    [SerializeField]
    private GameObject openDoorAnim;
    [SerializeField]
    private float fxScale = 2;

    private bool isFinished = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.childCount == 0 && !isFinished)
        {
            GameObject fx = Instantiate(openDoorAnim, door.transform.position, Quaternion.identity);
            fx.transform.LookAt(Camera.main.transform.position);
            fx.transform.localScale *= fxScale;
            Destroy(door.gameObject);
            // Without this flag, the next frame would pass the check again and reach for the
            // destroyed door.
            isFinished = true;
        }
    }
}
