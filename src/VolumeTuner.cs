/*
 * Scales every object whose name contains "Speaker" by the global volume, using each speaker's
 * starting volume as its base. Start registers the speakers; Update reapplies the level whenever
 * Settings.volumeChanged is set and then clears it. SetVolume adds an extra factor, which the menu
 * fade drives.
 */
using System.Collections.Generic;
using UnityEngine;

public class VolumeTuner : MonoBehaviour
{
    private List<Transform> audioSpeaker = new List<Transform>();
    List<float> originalVolume = new List<float>();

    // Start is called before the first frame update
    void Start()
    {
        // FindObjectsOfType returns only active objects, so speakers activated later are not
        // registered; each match needs an AudioSource. The two lists share indices.
        foreach (GameObject obj in FindObjectsOfType<GameObject>())
        {
            if (obj.name.Contains("Speaker"))
            {
                originalVolume.Add(obj.GetComponent<AudioSource>().volume);
                audioSpeaker.Add(obj.transform);
            }
        }

        Debug.Log("Registered " + audioSpeaker.Count + " speaker");
    }

    // Update is called once per frame
    void Update()
    {
        if (Settings.volumeChanged) //Only adjust if there are changes to apply
        {
            for(int i = 0; i < audioSpeaker.Count; i++)
            {
                audioSpeaker[i].GetComponent<AudioSource>().volume = Settings.volume * originalVolume[i];
            }
            Debug.Log("Adjust volume");
            Settings.volumeChanged = false;
        }
    }

    public void SetVolume(float volumePercentage)
    {
        for (int i = 0; i < audioSpeaker.Count; i++)
        {
            // Volume 0.8, factor 0.5 and starting volume 1 give 0.4. The next volumeChanged update
            // drops the factor again.
            audioSpeaker[i].GetComponent<AudioSource>().volume = Settings.volume * volumePercentage * originalVolume[i];
        }
    }
}
