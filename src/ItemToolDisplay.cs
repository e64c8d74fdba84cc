/*
 * Shows item or tool icons in UI image slots by index: DisplayItem copies a sprite into a slot and
 * may reveal it, HideItem hides and optionally clears it, and SetTransparency changes only its
 * alpha. Showing and fading also spawn an effect at the slot's animation point when any points are
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemToolDisplay : MonoBehaviour
{
    [SerializeField]
    private List<Transform> animationPos;
    [SerializeField]
    private GameObject displayAnimation;

    [SerializeField]
    private List<GameObject> displaySlots = new List<GameObject>();
    [SerializeField]
    private float fxScale = 2.5f;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// index must be valid for displaySlots, and for animationPos too when that list is non-empty,
    /// or the List indexer throws; a null slot makes the call do nothing.
    /// </summary>
    public void DisplayItem(Image image, int index, bool show)
    {
        if(displaySlots[index] != null)
        {
            if(animationPos.Count != 0)
            {
                // Parented to the slot's animation point so the effect follows it; the later
                // localScale multiply is relative to that parent, turning a prefab scale of 1 into
                // 2.5.
                GameObject anim = Instantiate(displayAnimation, animationPos[index].position, Quaternion.identity, animationPos[index]);
                anim.transform.LookAt(Camera.main.transform.position);
                anim.transform.localScale *= fxScale;
            }
            Debug.Log("Display image " + image.name + " at index " + index + "; show: " + show);
            displaySlots[index].GetComponent<Image>().sprite = image.sprite;
            // With show false the sprite is swapped but the slot keeps whatever enabled state it
            // already had.
            if (show)
            {
                displaySlots[index].GetComponent<Image>().enabled = true;
            }
            
        }
    }

    public void HideItem(int index, bool erase)
    {
        if (displaySlots[index] != null)
        {
            displaySlots[index].GetComponent<Image>().enabled = false;
            if (erase)
            {
                displaySlots[index].GetComponent<Image>().sprite = null;
            }
            
        }
    }

    public void SetTransparency(int index, float transparency)
    {
        if (displaySlots[index] != null)
        {
            if (animationPos.Count != 0)
            {
                GameObject anim = Instantiate(displayAnimation, animationPos[index].position, Quaternion.identity, animationPos[index]);
                anim.transform.LookAt(Camera.main.transform.position);
                anim.transform.localScale *= fxScale;
            }
            // Red, green and blue are read back from the current color so only alpha changes; 0.3
            // keeps the tint at 30% opacity.
            displaySlots[index].GetComponent<Image>().color = new Color(displaySlots[index].GetComponent<Image>().color.r,
                                                                        displaySlots[index].GetComponent<Image>().color.g,
                                                                        displaySlots[index].GetComponent<Image>().color.b,
                                                                        transparency);
        }
    }
}
