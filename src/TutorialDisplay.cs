/*
 * Drives a tutorial text panel whose show and hide animation is a ScalePresent on the same object:
 * SetText and ClearText change the text and toggle visibility only when needed, Space toggles it
 * by hand, and Update hides it once hideAfter seconds pass without a reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialDisplay : MonoBehaviour
{
    private Transform textField;
    [SerializeField]
    private float hideAfter = 2.5f;
    private float showTimer;

    void Start()
    {
        // The Text component sits on the first child of the first child.
        textField = transform.GetChild(0).GetChild(0);
    }

    void Update()
    {
        showTimer += Time.deltaTime;
        if(Input.GetKeyDown(KeyCode.Space) && textField.GetComponent<Text>().text != "")
        {
            ToggleShow();
            showTimer = 0;
        }
        else if(showTimer >= hideAfter)
        {
            // Runs every frame once the timer is out; ForceEndOnClosed keeps at most one hide
            // pending, so the panel hides only once.
            transform.GetComponent<ScalePresent>().ForceEndOnClosed();
        }
    }

    public void ClearText(bool reset, bool hide)
    {
        if (reset)
        {
            textField.GetComponent<Text>().text = "";
        }
        if(hide)
        {
            if(transform.GetComponent<ScalePresent>().IsActive())
            {
                ToggleShow();
            }
        }
    }

    public void SetText(string text, bool show)
    {
        textField.GetComponent<Text>().text = text;
        if(show)
        {
            if(!transform.GetComponent<ScalePresent>().IsActive())
            {
                ToggleShow();
            }
        }
        showTimer = 0;
    }

    public void ToggleShow()
    {
        transform.GetComponent<ScalePresent>().TriggerAnimation();
    }

    public bool ReadyToAnimate()
    {
        return transform.GetComponent<ScalePresent>().IsFinished();
    }
}
