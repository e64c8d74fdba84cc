/*
 * Spins the object every frame by rotation, in degrees per second.
 */
using UnityEngine;

public class LoopAnimate : MonoBehaviour
{
    [SerializeField]
    private Vector3 rotation;

    void Start()
    {

    }

    void Update()
    {
        transform.localEulerAngles += Time.deltaTime * rotation;
    }
}
