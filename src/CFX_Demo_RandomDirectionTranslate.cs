using UnityEngine;

///<summary>
/// This is a particle movement script that translates based on a random direction
///</summary>
public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour
{
	public float speed = 30;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;

	public bool gravity;

	Vector3 dir;	// the target direction for the particle after movement

	void Start ()
	{
		// All three components are non-negative, so the normalized vector always lies in the
		// positive octant.
		dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)).normalized; // create a random vector
		// With the default axis of forward, only z survives, giving a direction of (0, 0, z) with
		// z between 0 and 1.
		dir.Scale(axis);	// limits the particle movement by the particle system axis 
		dir += baseDir;		// update the direction by the base direction
	}

	void Update ()
	{
		transform.Translate(dir * speed * Time.deltaTime);	// controlled particle movement, based on the particle system values

		if (gravity)
		{
			// Adds a constant offset every frame rather than an accumulating fall speed.
			transform.Translate(Physics.gravity * Time.deltaTime);
		}
	}
}
