/*
 * Reports a target hit to the PlayerControl of any entering collider tagged Player.
 */
using UnityEngine;

public class WinControl : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            other.GetComponent<PlayerControl>().TargetHit();
        }
    }
}
