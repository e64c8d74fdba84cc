/*
 * Makes a collectable that, when collected, plays an effect, shrinks its billboard and itself, and
 * shows its image in the carried-item display. Start needs an object named "CarriedItem" holding
 * an ItemToolDisplay, and a sibling tagged "Billboard". Collect and Clear both address slot 0 of
 * that display.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    private Transform billboardPopUp = null;

    [SerializeField]
    private GameObject collectAnimation;

    [SerializeField]
    private Image itemImage;
    private Transform itemDisplayTarget;

    [SerializeField]
    private int deviceIndex;

    [SerializeField]
    private float fxScale = 2.0f;

    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find skips inactive objects, so CarriedItem must be active when Start runs.
        itemDisplayTarget = GameObject.Find("CarriedItem").transform;

        foreach (Transform child in transform.parent)
        {
            // Matched by tag, not by name; the last tagged sibling in the loop is kept.
            if (child.tag == "Billboard")
            {
                billboardPopUp = child;
            }
        }
    }

    public void Collect()
    {
        //Display status
        GameObject collectObject = Instantiate(collectAnimation, transform.position, Quaternion.identity);
        collectObject.transform.LookAt(Camera.main.transform.position);
        collectObject.transform.localScale *= fxScale;

        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation(); //Unselectpopup
        transform.GetComponent<ScalePresent>().TriggerAnimation();

        itemDisplayTarget.GetComponent<ItemToolDisplay>().DisplayItem(itemImage, 0, true);

        // After collecting, this component and both colliders are turned off.
        transform.GetComponent<Item>().enabled = false;
        transform.GetComponent<Collider>().enabled = false;
        transform.GetComponent<SphereCollider>().enabled = false; //del selectSphere
    }

    public void Clear()
    {
        itemDisplayTarget.GetComponent<ItemToolDisplay>().HideItem(0, true);
    }

    public void ToggleSelectBox()
    {
        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation();
    }

    public Image GetImage()
    {
        return itemImage.GetComponent<Image>();
    }
    public int GetDeviceIndex()
    {
        return deviceIndex;
    }

    public bool ReadyToAnimate()
    {
        return billboardPopUp.GetComponent<ScalePresent>().IsFinished();
    }
}
