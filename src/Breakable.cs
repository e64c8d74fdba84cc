/*
 * Makes a prop breakable: Break spawns a scaled effect facing the main camera, triggers the
 * ScalePresent animation on both the sibling Billboard and this object, turns off this object's
 * colliders and hands each child to physics. Start must have found the Billboard sibling before
 * Break, ToggleSelectBox or ReadyToAnimate run.
 */
using UnityEngine;

public class Breakable : MonoBehaviour
{
    [SerializeField]
    private GameObject breakAnimation;
    [SerializeField]
    private float fxScale = 2.5f;
    private Transform billboardPopUp;
    [SerializeField]
    private float interactionRange = 2;
    [SerializeField]
    private string abilityName;

    void Start()
    {
        // Scans only the parent's direct children; if several are named Billboard, the last one
        // found is kept.
        foreach (Transform child in transform.parent)
        {
            if (child.name == "Billboard")
            {
                billboardPopUp = child;
            }
        }
    }

    public void Break()
    {
        GameObject anim = Instantiate(breakAnimation, this.transform.position, Quaternion.identity);
        anim.transform.LookAt(Camera.main.transform.position);
        anim.transform.localScale *= fxScale;

        Debug.Log("Break rock");
        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation();
        transform.GetComponent<ScalePresent>().TriggerAnimation();
        transform.GetComponent<Collider>().enabled = false;
        transform.GetComponent<SphereCollider>().enabled = false;
        // Each child gets a new gravity Rigidbody and its collider switched on, so the pieces drop
        // apart.
        foreach (Transform child in this.transform)
        {
            child.gameObject.AddComponent<Rigidbody>();
            child.GetComponent<Rigidbody>().useGravity = true;
            child.GetComponent<Collider>().enabled = true;

        }
        transform.GetComponent<Breakable>().enabled = false;
    }

    public void ToggleSelectBox()
    {
        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation();
    }

    public float GetRange()
    {
        return interactionRange;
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
