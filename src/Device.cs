/*
 * Tracks one device's progress in state: installs raise it from 0 to 3, and the finished minigame
 * or ForceFinish sets it to 4. Update spawns sparks while parts are missing. On completion it
 * opens the barrier, turns the colored parts green, plays the cutscene and advances Settings once,
 * guarded by calledFinish. Start force-finishes the level 1 and level 2 devices when a later level
 * is loaded, so their paths onward are already open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Device : MonoBehaviour
{
    [SerializeField] private GameObject installAnimation;
    [SerializeField] private float fxScaleInstall = 2.5f;
    [SerializeField] private GameObject electricAnimation;
    [SerializeField] private float fxScale = 2.5f;
    /// <summary>
    /// Frames between sparks at the reference rate. Update rescales this into scaledAnim through
    /// FpsTimer whenever the frame rate changes.
    /// </summary>
    [SerializeField] private int animInterval = 60;
    [SerializeField] private List<GameObject> displaySlots = new List<GameObject>();
    private int scaledAnim;
    
    [SerializeField] private List<Transform> animationPos;
    private int animCounter;
    
    [SerializeField] private List<Transform> coloredParts;
    public Color targetColor;
    
    private Transform billboardPopUp;
    [SerializeField] private Transform minigame;
    private Transform character;
    
    [SerializeField] private Transform barrier;
    [SerializeField] private Transform barrierActivate;
    [SerializeField] private Transform nextLevel;
    
    [SerializeField] private bool debugMode;
    [SerializeField] private Transform cutscene;
    private bool calledFinish = false;
    [SerializeField] private bool isEndlessMode;
    [SerializeField] private bool menuOnSuccess;
    
    private int state;
    // 0-1-2 no parts, 3 can play minigame, 4 is completed

    private Transform FPS;
    private Transform sparkSpeaker;
    private Transform beepbupSpeaker;

    void Start()
    {
        sparkSpeaker = gameObject.transform.Find("SparkSpeaker");
        beepbupSpeaker = GameObject.Find("BeepBupSpeaker").transform;
        
        FPS = GameObject.Find("FPS").transform;
        scaledAnim = animInterval;
        if (debugMode)
        {
            state = 3;
        }
        character = GameObject.Find("Character").transform;
        foreach (Transform child in transform.parent)
        {
            if (child.tag == "Billboard")
            {
                billboardPopUp = child;
            }
        }

        if (cutscene != null)
        {
            cutscene.gameObject.SetActive(false);
        }

        if (nextLevel != null)
        {
            nextLevel.gameObject.SetActive(false);
        }

        // ForceFinish sets calledFinish, so these pre-finished devices do not advance the level
        // again.
        if (!isEndlessMode && transform.parent.name == "Level_1_Device")
        {
            if (Settings.currentLevel == 2 || Settings.currentLevel == 3)
            {
                ForceFinish();
            }
        }
        
        if (!isEndlessMode && transform.parent.name == "Level_2_Device" && Settings.currentLevel == 3)
        {
            ForceFinish();
        }
    }
    
    void Update()
    {
        if (FPS.GetComponent<FpsTimer>().HasChanged())
        {
            scaledAnim = FPS.GetComponent<FpsTimer>().ScaleFrames(animInterval);
        }

        // This runs on every frame while the state is 4 and the cutscene is hidden, not only once.
        if (state == 4 && !cutscene.gameObject.activeSelf && menuOnSuccess)
        {
            GameObject.Find("InGameMenu").GetComponent<Menu>().PlayGame();
        }

        if (state == 4 && !calledFinish)
        {
            if (!isEndlessMode)
            {
                Settings.currentLevel++;
            }
            else
            {
                Settings.marathonCount++;
            }
            Settings.settingsChanged = true;
            calledFinish = true;
        }

        //prevent sparks generation after no parts needed
        if (state < 3)
        {
            // Counts frames. With scaledAnim at 60, one spark spawns every 60th frame at a random
            // animationPos entry; the integer Range excludes its upper bound.
            animCounter++;
            if (animCounter >= scaledAnim)
            {
                int anim = UnityEngine.Random.Range(0, animationPos.Count);
                GameObject animation = Instantiate(electricAnimation, animationPos[anim].position, Quaternion.identity);
                animation.transform.LookAt(Camera.main.transform.position);
                animation.transform.localScale *= fxScale;
                animCounter = 0;
                sparkSpeaker.GetComponent<AudioSource>().Play();
            }
        }

        // ToggleMinigame runs before state becomes 4, because it acts only at state 3. The state <
        // 4 test keeps the minigame path from repeating, but the debug P key bypasses it.
        if ((state < 4 && minigame.GetComponent<Minigame>().IsFinished()) || (debugMode && Input.GetKeyDown("p")))
        {
            ToggleMinigame();
            state = 4;

            if (barrier != null && nextLevel != null)
            {
                barrier.gameObject.SetActive(false);
                if (barrierActivate != null)
                {
                    barrierActivate.gameObject.SetActive(true);
                }
                nextLevel.gameObject.SetActive(true);
            }
            
            ColorGreen();
            cutscene.gameObject.SetActive(true);
            cutscene.GetComponent<Cutscene>().ToggleActive();
        }
    }

    public void ForceFinish()
    {
        state = 4;
        if (barrier != null && nextLevel != null)
        {
            barrier.gameObject.SetActive(false);
            if (barrierActivate != null)
            {
                barrierActivate.gameObject.SetActive(true);
            }

            nextLevel.gameObject.SetActive(true);
        }
        
        ColorGreen();
        calledFinish = true;
    }

    private void ColorGreen()
    {
        foreach (Transform part in coloredParts)
        {
            part.GetComponent<Renderer>().material.SetColor("_EmissionColor", targetColor);
        }
    }
    
    public bool Install(UnityEngine.UI.Image image, int index)
    {
        // Each successful call fills displaySlots[index] and raises state by one, so three
        // installs take state from 0 to 3. A false return leaves the caller holding the item.
        if (state < 3)
        {
            GameObject animation = Instantiate(installAnimation, displaySlots[index].transform.position, Quaternion.identity);
            animation.transform.LookAt(Camera.main.transform.position);
            animation.transform.localScale *= fxScaleInstall;
            displaySlots[index].GetComponent<SpriteRenderer>().sprite = image.sprite;
            state++;
            return true;
        }
        return false;
    }

    public void ToggleMinigame()
    {
        // Both conditions are required, otherwise the call does nothing. An F press before three
        // parts are installed is therefore ignored.
        if (state == 3 && minigame.GetComponent<Minigame>().IsReadyToAnimate())
        {
            Debug.Log("Minigame toggle");

            character.GetComponent<PlayerMovement>().ToggleFreeze();
            minigame.GetComponent<Minigame>().ToggleMinigame();
            ToggleMenu();
            beepbupSpeaker.GetComponent<AudioSource>().Play();
        }
    }
    
    public bool IsReadyForMinigame()
    {
        return state == 3;
    }

    public void ToggleMenu()
    {
        billboardPopUp.GetComponent<ScalePresent>().TriggerAnimation();
    }
    
    public bool ReadyToAnimate()
    {
        return billboardPopUp.GetComponent<ScalePresent>().IsFinished();
    }
    
    public bool IsFinished()
    {
        return state == 4;
    }
}
