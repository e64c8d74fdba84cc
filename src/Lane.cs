/*
 * Scrolls each child of this lane along its local y axis at move units per second, and the sign of
 * move sets the direction. Any child that passes the despawn marker goes back to the respawn
 * marker's height. A child's direct children are drawn only while it is on the near side of
 * despawn.
 */
using UnityEngine;

public class Lane : MonoBehaviour
{
    [SerializeField]
    private float move = 0.001f;
    [SerializeField]
    private Transform despawn;
    [SerializeField]
    private Transform respawn;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        foreach (Transform child in transform)
        {
            // Marker children are matched by name and never move, so any other child sharing one
            // of these names also stays put.
            if (child.name != despawn.name && child.name != respawn.name && child.name != "Tunnel_In" && child.name != "Tunnel_Out")
            {
                child.localPosition += new Vector3(0, move * Time.deltaTime, 0);

                // The wrap keeps x and z and drops any overshoot. With move -2, despawn at y -10
                // and respawn at 10, a child stepped from -9.99 to -10.02 lands at exactly 10.
                if ((move < 0 && child.localPosition.y < despawn.localPosition.y) || (move > 0 && child.localPosition.y > despawn.localPosition.y))
                {
                    child.localPosition = new Vector3(child.localPosition.x, respawn.localPosition.y, child.localPosition.z);
                }

                // A child exactly at despawn's height is hidden, and with move at zero both tests
                // fail, so every such renderer is switched off. Each direct child of a moving
                // child needs a Renderer here.
                if ((move < 0 && child.localPosition.y > despawn.localPosition.y) || (move > 0 && child.localPosition.y < despawn.localPosition.y))
                {
                    foreach (Transform child2 in child)
                    {
                        child2.GetComponent<Renderer>().enabled = true;
                    }
                }
                else
                {
                    foreach (Transform child2 in child)
                    {
                        child2.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }
    }
}
