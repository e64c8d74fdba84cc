using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;

	/// <summary>
	/// Countdown in seconds. It is reset on every enable, so a re-enabled effect runs its full
	/// duration again.
	/// </summary>
	float d;

	///<summary>
	/// store the passed effectDuration in a new, editable variable
	///</summary>
	void OnEnable ()
	{
		d = effectDuration; // Initialize the effect duration
	}

	///<summary>
	/// decrements the effect duration, until it falls below 0
	///</summary>
	void Update ()
	{
		// Once d reaches zero, nothing runs until the next OnEnable, so Stop fires only once per
		// enable.
		if (d > 0) // Effect should keep playing
		{
			d -= Time.deltaTime; // Decrease timer by time elapsed in last frame

			if (d <= 0) // Effect should end
			{
				ParticleSystem ps = GetComponent<ParticleSystem>();
				ps.Stop(true); // Stop loop and stop emitting, including child systems

				CFX_Demo_Translate trans = gameObject.GetComponent<CFX_Demo_Translate>();
				if (trans != null)
					trans.enabled = false;  // stop translation
			}
		}
	}
}
