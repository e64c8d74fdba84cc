/*
 * Each frame, turns this object toward the main camera, then keeps only its local yaw.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        transform.LookAt(Camera.main.transform.position);
        transform.localEulerAngles = new Vector3(0f , transform.localEulerAngles.y, 0f);
    }
}
