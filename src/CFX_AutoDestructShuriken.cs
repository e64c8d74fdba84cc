using UnityEngine;
using System.Collections;

/// <summary>
/// This destroys the attached object when the particle system is no longer alive
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	/// Boolean toggle to determine whether or not to deactivate the object
	public bool OnlyDeactivate;

	void OnEnable()
	{
		// Started again on every enable, so a reactivated object resumes checking.
		StartCoroutine("CheckIfAlive");// Start the live check routine when the script is enabled
	}

	///<summary>
	/// Controls the destruction of the object
	/// Checks every half second if the effect is alive
	/// Destorys the object if it is not alive
	/// </summary>
	IEnumerator CheckIfAlive()
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();

		while (ps != null)
		{
			// Checks only every half second, so the object can outlive its particles by up to 0.5
			// s.
			yield return new WaitForSeconds(0.5f);

			// IsAlive(true) also counts child systems.
			if (!ps.IsAlive(true) && OnlyDeactivate)
			{
				gameObject.SetActive(false);
				break;
			}
			else if (!ps.IsAlive(true))
			{
				Destroy(gameObject);
				break;
			}
		}
	}
}
