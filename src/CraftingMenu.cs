/*
 * Pressing C starts the ScalePresent animation on this object and plays the audio on the object
 * named BillboardSpeaker.
 */
using UnityEngine;

public class CraftingMenu : MonoBehaviour
{
    private Transform speaker;

    private void Start() {
        speaker = GameObject.Find("BillboardSpeaker").transform;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.C)) {
            transform.GetComponent<ScalePresent>().TriggerAnimation();

            speaker.GetComponent<AudioSource>().Play();
        }
    }
}
