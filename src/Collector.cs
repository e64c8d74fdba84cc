/*
 * Drives the player's interactions with nearby objects. Trigger enter and exit choose at most one
 * tagged object as the focus, and pressing F acts on that focus according to its tag and the
 * current ability flags. Component pickups are counted per pair in tools, and the second piece of
 * a pair crafts a tool whose ability name unlocks install, drill or excavate. Start builds the
 * component list, sets ability defaults, then skips ahead for the saved level or endless mode.
 * Update and CheckTutorialMessages show each tutorial message once by clearing its flag in
 * tutorials.
 */
using System.Collections.Generic;
using UnityEngine;

public class Collector : MonoBehaviour
{
    /// <summary>
    /// When false, the hint objects and the tutorial display are never looked up, so every tutorial
    /// call below is guarded by this flag as well.
    /// </summary>
    [SerializeField] private bool showTutorial = true;
    /// <summary>
    /// Endless mode pre-collects all components and grants every ability in Start, and the saved
    /// level is then not used for spawning.
    /// </summary>
    [SerializeField] private bool isEndlessMode;

    /// <summary>
    /// The single object currently in range and selected. It is set only by OnTriggerEnter while
    /// empty, and cleared on a matching exit or after an F action.
    /// </summary>
    private Transform focusedObject;
    /// <summary>
    /// The item picked up last. It is read when installing into a device and only means anything
    /// while abilities.canCarry is false.
    /// </summary>
    private Transform carriedObject;
    
    /// <summary>
    /// Wrapper transforms of the six tool parts, in CheckTools order. A collected entry is set to
    /// null rather than removed, so the list keeps its length and indices.
    /// </summary>
    private List<Transform> components = new List<Transform>();

    /// <summary>
    /// One entry per pair of consecutive components; collectedComps counts how many of that pair
    /// have been picked up.
    /// </summary>
    private List<Tool> tools = new List<Tool>();
    
    private Abilities abilities;
    
    private TutorialEvents tutorials;
    
    /// <summary>
    /// Grants all four abilities in Start before any level branch runs, and enables the M key
    /// frame-rate uncap in Update.
    /// </summary>
    [SerializeField] private bool debugMode;

    /// <summary>
    /// canCarry doubles as an empty-hands flag: it turns false when an item is picked up and turns
    /// true again only after a successful install.
    /// </summary>
    private struct Abilities
    {
        public bool canInstall;
        public bool canCarry;
        public bool canDrill;
        public bool canExcavate;
    }

    private struct Tool
    {
        public Transform comp1;
        public Transform comp2;
        public int collectedComps;
        public string ability;
    }

    /// <summary>
    /// Each never flag starts true and is cleared the first time its message is reached, so a
    /// message shows at most once per scene load. introFinished is the exception: it turns true
    /// once the intro cutscene is hidden.
    /// </summary>
    private struct TutorialEvents
    {
        public bool introFinished;
        public bool neverSeenDevice;
        public bool neverSeenItem;
        public bool neverInstalled;
        public bool neverSeenComponent;
        public bool neverCrafted;
        public bool neverPlayedMinigame;
        public bool neverDoneLevel_1;
        public bool neverDrilled;
        public bool neverDigged;
        public bool neverDoneLevel_2;
    }
    
    [SerializeField] private Transform introCutscene;
    /// <summary>
    /// Seconds since the intro finished, compared against the EnumsConstans timer thresholds.
    /// </summary>
    private float tutorialTimer;

    private Transform FPS;
    private Transform tutorialDisplay;
    private GameObject deviceHint;
    private GameObject itemHint;
    private GameObject componentHint;

    private GameObject collectSpeaker;
    private GameObject installSpeaker;
    private GameObject billboardSpeaker;
    private GameObject diggBreakSpeaker;

    /// <summary>
    /// Order matters here. CheckTools must fill components before the level branches index into it,
    /// and the ability defaults are set before those branches raise them.
    /// </summary>
    void Start()
    {
        tutorials.introFinished = false;
        tutorials.neverSeenDevice = true;
        tutorials.neverSeenItem = true;
        tutorials.neverInstalled = true;
        tutorials.neverSeenComponent = true;
        tutorials.neverCrafted = true;
        tutorials.neverPlayedMinigame = true;
        tutorials.neverDoneLevel_1 = true;
        tutorials.neverDrilled = true;
        tutorials.neverDigged = true;
        tutorials.neverDoneLevel_2 = true;
        
        // The hints are found while still active, because GameObject.Find only reaches active
        // objects. They stay hidden until a tutorial step turns them on.
        if (showTutorial)
        {
            deviceHint = GameObject.Find("DeviceHint");
            deviceHint.SetActive(false);
            itemHint = GameObject.Find("ItemHint");
            itemHint.SetActive(false);
            componentHint = GameObject.Find("ComponentHint");
            componentHint.SetActive(false);
            
            tutorialDisplay = GameObject.Find("TutorialDisplay").transform;
        }

        FPS = GameObject.Find("FPS").transform;
        
        CheckTools();
        if (debugMode)
        {
            abilities.canInstall = true;
            abilities.canCarry = true;
            abilities.canDrill = true;
            abilities.canExcavate = true;
        }
        else
        {
            abilities.canInstall = false;
            abilities.canCarry = true;
            abilities.canDrill = false;
            abilities.canExcavate = false;
        }

        // Each part is shown, crafted and collected in that order, then moved far off to (500, 0,
        // 500) so it cannot be reached again.
        if (isEndlessMode)
        {
            foreach (Transform comp in components)
            {
                comp.GetComponent<Component>().ShowTool();
                comp.GetComponent<Component>().CraftTool();
                comp.GetComponent<Component>().Collect();
                comp.parent.position = new Vector3(500, 0, 500);
            }
            abilities.canInstall = true;
            abilities.canDrill = true;
            abilities.canExcavate = true;
        }
        else if (Settings.currentLevel == 1 || Settings.currentLevel > 3)
        {
            // Level numbers above 3 also land here. A level below 1 matches no branch, so the
            // player keeps its scene position and the default abilities.
            Debug.Log("Play level 1");
            transform.position = GameObject.Find("Level_1_Spawn").transform.position;
        }
        else if (Settings.currentLevel == 2)
        {
            Debug.Log("Play level 2");
            transform.position = GameObject.Find("Level_2_Spawn").transform.position;
            abilities.canInstall = true;
            
            // Pre-crafts the tool from components 0 and 1, the wrench parts in CheckTools, and
            // marks the level 1 tutorials as seen. The tools counters stay at zero; the parts are
            // simply moved out of reach.
            for (int i = 0; i < 2; i++)
            {
                components[i].GetComponent<Component>().ShowTool();
                components[i].GetComponent<Component>().CraftTool();
                components[i].GetComponent<Component>().Collect();
                components[i].parent.position = new Vector3(500, 0, 500);
            }
            GameObject.Find("Items").transform.Find("Level_1").position = new Vector3(500, 0, 500);
            tutorials.neverSeenDevice = false;
            tutorials.neverSeenItem = false;
            tutorials.neverInstalled = false;
            tutorials.neverSeenComponent = false;
            tutorials.neverCrafted = false;
            tutorials.neverPlayedMinigame = false;
            tutorials.neverDoneLevel_1 = false;
        }
        else if (Settings.currentLevel == 3)
        {
            Debug.Log("Play level 3");
            transform.position = GameObject.Find("Level_3_Spawn").transform.position;
            abilities.canInstall = true;
            abilities.canDrill = true;            
            
            // Same as level 2, but for components 0 to 3, which are the wrench and drill pairs.
            // Both earlier item groups are moved away.
            for (int i = 0; i < 4; i++)
            {
                components[i].GetComponent<Component>().ShowTool();
                components[i].GetComponent<Component>().CraftTool();
                components[i].GetComponent<Component>().Collect();
                components[i].parent.position = new Vector3(500, 0, 500);
            }
            GameObject.Find("Items").transform.Find("Level_1").position = new Vector3(500, 0, 500);
            GameObject.Find("Items").transform.Find("Level_2").position = new Vector3(500, 0, 500);
            tutorials.neverSeenDevice = false;
            tutorials.neverSeenItem = false;
            tutorials.neverInstalled = false;
            tutorials.neverSeenComponent = false;
            tutorials.neverCrafted = false;
            tutorials.neverPlayedMinigame = false;
            tutorials.neverDoneLevel_1 = false;
            tutorials.neverDrilled = false;
            tutorials.neverDoneLevel_2 = false;
        }
        
        collectSpeaker = GameObject.Find("CollectSpeaker");
        installSpeaker = GameObject.Find("InstallSpeaker");
        billboardSpeaker = GameObject.Find("BillboardSpeaker");
        diggBreakSpeaker = GameObject.Find("DiggBreakSpeaker");
        // Starts the intro. Update treats the intro as finished once this cutscene's object is
        // inactive.
        introCutscene.GetComponent<Cutscene>().ToggleActive();
    }


    private void Update()
    {
        // introFinished is never cleared once set, so the tutorial timer counts from the first
        // frame the cutscene is hidden.
        if (!introCutscene.gameObject.activeSelf)
        {
            tutorials.introFinished = true;
        }
        
        CheckTutorialMessages();
        
        // Debug only. vsync is turned off so the 500 target frame rate can take effect.
        if (debugMode && Input.GetKeyDown(KeyCode.M))
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 500;
            Debug.Log("uncap fps");
        }
        
        if (focusedObject != null && Input.GetKeyDown(KeyCode.F))
        {
            // Picking up an item empties the hands flag. Later items are then not focused, and F
            // on a device installs instead of toggling the minigame.
            if (focusedObject.tag == "Item" && abilities.canCarry)
            {
                carriedObject = focusedObject;
                focusedObject.GetComponent<Item>().Collect();
                focusedObject = null;
                collectSpeaker.GetComponent<AudioSource>().Play();
                abilities.canCarry = false;
            }
            else if (focusedObject.tag == "Breakable" && abilities.canDrill)
            {
                focusedObject.GetComponent<Breakable>().Break();
                focusedObject = null;
                diggBreakSpeaker.GetComponent<AudioSource>().Play();
            }
            else if (focusedObject.tag == "Diggable" && abilities.canExcavate)
            {
                focusedObject.GetComponent<Diggable>().Digg();
                focusedObject = null;
                diggBreakSpeaker.GetComponent<AudioSource>().Play();
            }
            else if (focusedObject.tag == "Component")
            {
                // Nulling the slot keeps the indices of the other parts fixed.
                components[components.IndexOf(focusedObject)] = null;
                for (int i = 0; i < tools.Count; i++)
                {
                    if (focusedObject.Equals(tools[i].comp1) || focusedObject.Equals(tools[i].comp2))
                    {
                        Debug.Log("Collected component");
                        // Tool is a struct and the list indexer returns a copy, so the count is
                        // raised by writing a whole new value back.
                        tools[i] = new Tool
                        {
                            comp1 = tools[i].comp1,
                            comp2 = tools[i].comp2,
                            collectedComps = tools[i].collectedComps + 1
                        };
                        Debug.Log("Processing tool " + tools[i].comp1.parent.name);
                        // The first piece of a pair shows the ghosted tool and the second crafts
                        // it. For example, picking DrillPart2 after DrillPart1 raises that tool's
                        // count from 1 to 2 and grants canDrill if the component's ability name is
                        // canDrill.
                        if (tools[i].collectedComps == 1)
                        {
                            Debug.Log("Show tool");
                            focusedObject.GetComponent<Component>().ShowTool();
                        }
                        else if (tools[i].collectedComps == 2)
                        {
                            Debug.Log("Craft tool");
                            focusedObject.GetComponent<Component>().CraftTool();
                            // The ability is matched by exact string, so any other name crafts the
                            // tool but grants nothing.
                            if (focusedObject.GetComponent<Component>().GetAbility() == "canInstall")
                            {
                                Debug.Log("Can install");
                                abilities.canInstall = true;
                            }
                            else if (focusedObject.GetComponent<Component>().GetAbility() == "canDrill")
                            {
                                Debug.Log("Can drill");
                                abilities.canDrill = true;
                            }
                            else if (focusedObject.GetComponent<Component>().GetAbility() == "canExcavate")
                            {
                                Debug.Log("Can excavate");
                                abilities.canExcavate = true;
                            }
                            if (tutorials.neverCrafted)
                            {
                                tutorials.neverCrafted = false;
                                if (showTutorial)
                                {
                                    tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.CRAFTING_TUTORIAL_TEXT, true);
                                }
                            }
                        }
                    }
                }
                
                // Collect runs whether or not a matching tool was found, and it disables the
                // component's colliders.
                focusedObject.GetComponent<Component>().Collect();
                focusedObject = null;
                collectSpeaker.GetComponent<AudioSource>().Play();
            }
            else if (focusedObject.tag == "Device" && abilities.canInstall)
            {
                // With hands full, F tries to install the carried item; with hands empty, it opens
                // or closes the minigame instead.
                if (!abilities.canCarry)
                {
                    bool installResult = focusedObject.GetComponent<Device>().Install
                        (carriedObject.GetComponent<Item>().GetImage(), carriedObject.GetComponent<Item>().GetDeviceIndex());
                    installSpeaker.GetComponent<AudioSource>().Play();
                    Debug.Log("Installing result: " + installResult);
                    // On a failed install, such as a device already past three parts, the item
                    // stays carried and canCarry stays false.
                    if (installResult)
                    {
                        carriedObject.GetComponent<Item>().Clear();
                        abilities.canCarry = true;
                    }
                }
                else
                {
                    focusedObject.GetComponent<Device>().ToggleMinigame();
                }
            }
        }
    }
    
    /// <summary>
    /// Pairs components by position. i runs 1, 3, 5, giving tools from indices (0,1), (2,3) and
    /// (4,5), so the Find order here decides which parts form a tool and which indices Start
    /// pre-collects.
    /// </summary>
    private void CheckTools()
    {
        components.Add(GameObject.Find("WrenchPart_1").transform.Find("Wrapper"));
        components.Add(GameObject.Find("WrenchPart_2").transform.Find("Wrapper"));
        
        components.Add(GameObject.Find("DrillPart1").transform.Find("Wrapper"));
        components.Add(GameObject.Find("DrillPart2").transform.Find("Wrapper"));
        
        components.Add(GameObject.Find("ExcavatorPart_1").transform.Find("Wrapper"));
        components.Add(GameObject.Find("ExcavatorPart_2").transform.Find("Wrapper"));
        for (int i = 1; i < components.Count; i += 2)
        {
            Tool temp = new Tool();
            temp.comp1 = components[i - 1];
            temp.comp2 = components[i];
            temp.collectedComps = 0;
            tools.Add(temp);
        }
        Debug.Log("Can collect " + tools.Count + " tools");
    }

    private void CheckTutorialMessages()
    {
        // Nothing counts until the intro has ended and tutorials are enabled.
        if (tutorials.introFinished && showTutorial)
        {
            //time-based
            tutorialTimer += Time.deltaTime;
            // After its message, each threshold in EnumsConstans is replaced by infinity, so that
            // branch cannot fire again. Because of the else, at most one timed message appears per
            // frame.
            if (tutorialTimer >= EnumsConstans.MOVEMENT_TIMER_IN)
            {
                tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.MOVEMENT_TEXT, true);
                EnumsConstans.MOVEMENT_TIMER_IN = Mathf.Infinity;
            }
            else if (tutorialTimer >= EnumsConstans.FIND_DEVICE_TIMER_IN)
            {
                tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.FIND_DEVICE_TEXT, true);
                EnumsConstans.FIND_DEVICE_TIMER_IN = Mathf.Infinity;
                deviceHint.SetActive(true);
            }
        
            //event based
            if (focusedObject != null && focusedObject.tag == "Device")
            {
                // While a device is focused, the minigame hint shows when it waits at state 3, and
                // the level 2 hint once it is finished.
                if (focusedObject.GetComponent<Device>().IsReadyForMinigame() && tutorials.neverPlayedMinigame)
                {
                    tutorials.neverPlayedMinigame = false;
                    tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.MINIGAME_TUTORIAL_TEXT, true);
                }
                else if (focusedObject.GetComponent<Device>().IsFinished() && tutorials.neverDoneLevel_1)
                {
                    tutorials.neverDoneLevel_1 = false;
                    tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.LEVEL_2_TUTORIAL, true);
                }
            }
        }
    }

    /// <summary>
    /// Only one focus exists at a time. While something is focused, entering other triggers does
    /// nothing, including their tutorials.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Enter: " + other.transform.tag);
        if (focusedObject == null)
        {
            if (other.transform.tag == "Device")
            {
                focusedObject = other.transform;
                focusedObject.GetComponent<Device>().ToggleMenu();
                billboardSpeaker.GetComponent<AudioSource>().Play();
                if (tutorials.neverSeenDevice)
                {
                    tutorials.neverSeenDevice = false;
                    if (showTutorial)
                    {
                        tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.DEVICE_TUTORIAL_TEXT, true);
                        itemHint.SetActive(true);
                    }
                }
                else if (!tutorials.neverSeenDevice && tutorials.neverInstalled)
                {
                    // The second device approach, not an actual install, clears neverInstalled and
                    // shows the install hint.
                    tutorials.neverInstalled = false;
                    if (showTutorial)
                    {
                        tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.INSTALL_TUTORIAL_TEXT, true);
                        componentHint.SetActive(true);
                    }
                }
            }
            else if (other.transform.tag == "Item")
            {
                // Items are focused only with empty hands, but the first-sighting tutorial shows
                // either way.
                if (abilities.canCarry)
                {
                    focusedObject = other.transform;
                    focusedObject.GetComponent<Item>().ToggleSelectBox();
                    billboardSpeaker.GetComponent<AudioSource>().Play();
                }

                if (tutorials.neverSeenItem)
                {
                    tutorials.neverSeenItem = false;
                    if (showTutorial)
                    {
                        tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.ITEM_TUTORIAL_TEXT, true);
                    }
                }
            }
            else if (other.transform.tag == "Component")
            {
                focusedObject = other.transform;
                focusedObject.GetComponent<Component>().ToggleSelectBox();
                billboardSpeaker.GetComponent<AudioSource>().Play();
                if (tutorials.neverSeenComponent)
                {
                    tutorials.neverSeenComponent = false;
                    if (showTutorial)
                    {
                        tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.COMPONENT_TUTORIAL_TEXT, true);
                    }
                }
            }
            else if (other.transform.tag == "Breakable")
            {
                // Without the drill the object is not focused, yet the drilling tutorial is spent
                // on first contact. The dig branch below works the same way with canExcavate.
                if (abilities.canDrill)
                {
                    focusedObject = other.transform;
                    focusedObject.GetComponent<Breakable>().ToggleSelectBox();
                    billboardSpeaker.GetComponent<AudioSource>().Play();
                }
                if (tutorials.neverDrilled)
                {
                    tutorials.neverDrilled = false;
                    if (showTutorial)
                    {
                        tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.DRILLING_TUTORIAL_TEXT, true);
                    }
                }
            }
            else if (other.transform.tag == "Diggable")
            {
                if (abilities.canExcavate)
                {
                    focusedObject = other.transform;
                    focusedObject.GetComponent<Diggable>().ToggleSelectBox();
                    billboardSpeaker.GetComponent<AudioSource>().Play();
                }
                if (tutorials.neverDigged)
                {
                    tutorials.neverDigged = false;
                    if (showTutorial)
                    {
                        tutorialDisplay.GetComponent<TutorialDisplay>().SetText(EnumsConstans.DIGGING_TUTORIAL_TEXT, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The billboard sound plays on any exit while something is focused. The focus is released only
    /// when the exited collider has the same tag as the focused one; the code does not check that
    /// it is the same object.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        Debug.Log("Exit: " + other.transform.tag);
        if (focusedObject != null)
        {
            billboardSpeaker.GetComponent<AudioSource>().Play();
            if (focusedObject.tag == "Device" && other.transform.tag == "Device")
            {
                focusedObject.GetComponent<Device>().ToggleMenu();
                focusedObject = null;
            }
            else if (focusedObject.tag == "Component" && other.transform.tag == "Component")
            {
                focusedObject.GetComponent<Component>().ToggleSelectBox();
                focusedObject = null;
            }
            else if (focusedObject.tag == "Item" && other.transform.tag == "Item")
            {
                focusedObject.GetComponent<Item>().ToggleSelectBox();
                focusedObject = null;
            }
            else if (focusedObject.tag == "Breakable" && other.transform.tag == "Breakable")
            {
                focusedObject.GetComponent<Breakable>().ToggleSelectBox();
                focusedObject = null;
            }
            else if (focusedObject.tag == "Diggable" && other.transform.tag == "Diggable")
            {
                focusedObject.GetComponent<Diggable>().ToggleSelectBox();
                focusedObject = null;
            }
        }
    }
}
