using UnityEngine;

///<summary>
/// This script rotates the attached object around a center point
///</summary>
public class CFX_Demo_RotateCamera : MonoBehaviour
{
	/// <summary>
	/// Static, so clearing it stops every instance at once.
	/// </summary>
	public static bool rotating = true;
	public Transform rotationCenter;
	public float speed = 30;

	void Update ()
	{
		// rotationCenter must be assigned while rotating is true.
		if (rotating)
			transform.RotateAround(rotationCenter.position, Vector3.up, speed * Time.deltaTime);
	}
}
