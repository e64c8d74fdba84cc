using UnityEngine;

///<summary>
/// This script rotates the attached object at the desired rotation vector
///</summary>
public class CFX_AutoRotate : MonoBehaviour
{
	public Vector3 rotation;
	public Space space = Space.Self;

	/// Adds rotation every frame
	void Update ()
	{
		// rotation is in degrees per second per axis. Scaling by deltaTime keeps it independent of
		// frame rate.
		transform.Rotate(rotation * Time.deltaTime, space);
	}
}
