/*
 * On scene start, marks finished levels on a progress screen and shows the marathon count. A
 * currentLevel of n puts the done sprite on Level_1 up to Level_(n-1), capped at three; a value of
 * 1 or less marks none.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressTracker : MonoBehaviour
{
    [SerializeField]
    private Image levelDoneImage;

    // Start is called before the first frame update
    void Start()
    {
        if (Settings.currentLevel == 2)
        {
            Debug.Log("Level 1 done");
            GameObject.Find("Level_1").gameObject.GetComponent<Image>().sprite = levelDoneImage.sprite;
        }
        else if (Settings.currentLevel == 3)
        {
            Debug.Log("Level 1 & 2 done");
            GameObject.Find("Level_1").gameObject.GetComponent<Image>().sprite = levelDoneImage.sprite;
            GameObject.Find("Level_2").gameObject.GetComponent<Image>().sprite = levelDoneImage.sprite;
        }
        else if (Settings.currentLevel >= 4)
        {
            Debug.Log("Level 1 & 2 & 3 done");
            GameObject.Find("Level_1").gameObject.GetComponent<Image>().sprite = levelDoneImage.sprite;
            GameObject.Find("Level_2").gameObject.GetComponent<Image>().sprite = levelDoneImage.sprite;
            GameObject.Find("Level_3").gameObject.GetComponent<Image>().sprite = levelDoneImage.sprite;
        }

        Debug.Log(Settings.marathonCount);
        // RepeatNumber shows marathonCount as loaded into Settings, for example from the prefs
        // file.
        GameObject.Find("RepeatNumber").gameObject.GetComponent<Text>().text = Settings.marathonCount.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
