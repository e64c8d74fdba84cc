/*
 * Makes a dig spot that, when dug, plays an effect, lets its own child pieces fall under physics
 * and shows a hidden object. Start hides the reveal object and finds the sibling named "Billboard"
 * under the same parent. Digg, ToggleSelectBox and ReadyToAnimate all use that billboard. Digg
 * ends by turning off the colliders and this component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Diggable : MonoBehaviour
{
    private Transform billboardPopUp = null;

    [SerializeField]
    private string abilityName;

    [SerializeField]
    private Transform revealObject;

    [SerializeField]
    private float interactionRange = 2.0f;

    [SerializeField]
    private float fxScale = 2.5f;

    [SerializeField]
    private GameObject diggAnimation;

    // Start is called before the first frame update
    void Start()
    {
        //Hide collect object
        if (revealObject != null) revealObject.gameObject.SetActive(false);

        // If several siblings are named "Billboard", the last one in the loop is kept.
        foreach (Transform child in transform.parent)
        {
            if (child.name == "Billboard")
            {
                billboardPopUp = child;
            }
        }
    }

    public void SetRevealObject(Transform item)
    {
        revealObject = item;
    }

    public void Digg()
    {
        //Display status
        GameObject diggObject = Instantiate(diggAnimation, transform.position, Quaternion.identity);
        // The effect faces the main camera before it is enlarged by fxScale.
        diggObject.transform.LookAt(Camera.main.transform.position);
        diggObject.transform.localScale *= fxScale;

        Debug.Log("Digg dirt");
        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation(); //Unselectpopup
        transform.GetComponent<ScalePresent>().TriggerAnimation();
        transform.GetComponent<Collider>().enabled = false;
        transform.GetComponent<SphereCollider>().enabled = false; //del selectSphere

        // Each child except one named "Sphere" gets a gravity Rigidbody and its collider switched
        // on, so the pieces drop apart.
        foreach (Transform child in transform)
        {
            if (child.name != "Sphere")
            {
                child.gameObject.AddComponent<Rigidbody>();
                child.GetComponent<Rigidbody>().useGravity = true;
                child.GetComponent<Collider>().enabled = true;
            }
        }

        // revealObject must be set by now, either in the inspector or through SetRevealObject;
        // Start only hides it when it is non-null.
        revealObject.gameObject.SetActive(true);
        transform.GetComponent<Diggable>().enabled = false;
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
        // True once the billboard's ScalePresent reports its animation has finished.
        return billboardPopUp.GetComponent<ScalePresent>().IsFinished();
    }

    public string GetAbility()
    {
        return abilityName;
    }

    public Transform GetRevealObject()
    {
        return revealObject;
    }
}
