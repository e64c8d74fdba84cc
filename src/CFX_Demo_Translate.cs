using UnityEngine;

///<summary>
/// This is a particle movement script that translates forward in a random direction from the transform's local rotation
///</summary>
public class CFX_Demo_Translate : MonoBehaviour
{
	public float speed = 30;
	public Vector3 rotation = Vector3.forward;
	public Vector3 axis = Vector3.forward;

	public bool gravity;

	Vector3 dir;	// the target direction after translation

	void Start ()
	{
		// Random angles in degrees, one per axis.
		dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)); // set direction to a random vector
		// The default rotation of forward zeroes x and y, so only the roll is random.
		dir.Scale(rotation); // change the direction by the passed rotation for the particle system
		transform.localEulerAngles = dir; // set the target local angles
	}

	void Update ()
	{
		// Moves along the local axis, so the heading set in Start decides the world direction.
		transform.Translate(axis * speed * Time.deltaTime, Space.Self); // translate the particle in the direction relative to its local direction
	}
}
