/*
 * Handles one collectible tool part. Awake finds the sibling tagged Billboard under the same
 * parent plus the shared CraftingMenu and ToolWheel displays, and Collector calls ShowTool,
 * CraftTool and Collect on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Component : MonoBehaviour
{
    [SerializeField] private GameObject collectAnimation;
    [SerializeField] private Image componentImage;
    [SerializeField] private int componentIndex;
    [SerializeField] private Image toolImage;
    [SerializeField] private int toolIndex;
    [SerializeField] private string abilityName;
    [SerializeField] private float fxScale = 2.5f;
    
    private Transform billboardPopUp;
    private Transform craftingMenu;
    private Transform toolWheel;

    private void Awake()
    {
        // If several siblings carry the Billboard tag, the last one found is kept.
        foreach (Transform child in transform.parent)
        {
            if (child.tag == "Billboard")
            {
                billboardPopUp = child;
            }
        }
        craftingMenu = GameObject.Find("CraftingMenu").transform;
        toolWheel = GameObject.Find("ToolWheel").transform;
    }

    /// <summary>
    /// Spawns the effect facing the camera and records the part in the crafting menu. It then
    /// disables this script and its colliders, so the part cannot be focused again.
    /// </summary>
    public void Collect()
    {
        GameObject animation = Instantiate(collectAnimation, transform.position, Quaternion.identity);
        animation.transform.LookAt(Camera.main.transform.position);
        animation.transform.localScale *= fxScale;
        
        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation();
        transform.GetComponent<ScalePresent>().TriggerAnimation();
        //display the component in the crafting menu
        craftingMenu.GetComponent<ItemToolDisplay>().DisplayItem(componentImage, componentIndex, false);
        transform.GetComponent<Component>().enabled = false;
        transform.GetComponent<Collider>().enabled = false;
        transform.GetComponent<SphereCollider>().enabled = false;
    }

    public void CraftTool()
    {
        toolWheel.GetComponent<ItemToolDisplay>().SetTransparency(toolIndex, 1f);
        craftingMenu.GetComponent<ItemToolDisplay>().SetTransparency(toolIndex, 1f);
    }

    /// <summary>
    /// Places the tool image at 0.4 alpha in both displays. CraftTool later raises the same
    /// toolIndex slot to full alpha, so callers run ShowTool before it.
    /// </summary>
    public void ShowTool()
    {
        //display "ghost" texture
        toolWheel.transform.GetComponent<ItemToolDisplay>().DisplayItem(toolImage, toolIndex, true);
        craftingMenu.transform.GetComponent<ItemToolDisplay>().DisplayItem(toolImage, toolIndex, false);
        toolWheel.transform.GetComponent<ItemToolDisplay>().SetTransparency(toolIndex, 0.4f);
        craftingMenu.transform.GetComponent<ItemToolDisplay>().SetTransparency(toolIndex, 0.4f);
    }

    public void ToggleSelectBox()
    {
        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation();
    }

    public bool ReadyToAnimate()
    {
        return billboardPopUp.GetComponent<ScalePresent>().IsFinished();
    }
    
    public string GetAbility()
    {
        return abilityName;
    }
}
