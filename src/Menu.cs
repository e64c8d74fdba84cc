/*
 * Drives the main and in-game menus. Start fetches UI controls by name, shows the values held in
 * Settings on them and applies those values to the screen, frame rate, vSync and camera. Each
 * dropdown handler maps the chosen index back to fixed Settings values, applies them and raises
 * Settings.settingsChanged, which UserPrefs watches to save them. PlayGame and PlayMarathon start
 * a fade that Update steps each frame, raising the background alpha and lowering speaker volume,
 * and once faded Update loads a scene by build index. inGame decides whether Escape toggles the
 * menu and which scene follows the fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private bool inGame = false;

    /// <summary>
    /// Fade length in frames; PlayGame and PlayMarathon rescale it through FpsTimer.ScaleFrames
    /// into scaledFade.
    /// </summary>
    [SerializeField]
    private int fade = 60;
    private int scaledFade;
    /// <summary>
    /// Frames stepped in the current fade; FadeOut raises it from 0 up to scaledFade + 1.
    /// </summary>
    private int fadeCount = 0;

    private bool fadeOut = false;
    /// <summary>
    /// When not in game, picks scene 2 instead of scene 1 after the fade.
    /// </summary>
    private bool playMarathon;

    private GameObject volumeSlider;
    private GameObject framerateDropdown;
    private GameObject viewDistDropdown;
    private GameObject resolutionDropdown;
    private GameObject bloomDropdown;
    private GameObject ccDropdown;

    private Transform background;
    private Transform soundManager;
    private Transform FPS;

    // Start is called before the first frame update
    void Start()
    {
        // Find skips inactive objects, so every control is fetched before the Settings panel is
        // switched off below.
        FPS = GameObject.Find("FPS").transform;
        // scaledFade equals fade until a fade starts and rescales it.
        scaledFade = fade;

        volumeSlider = GameObject.Find("VolumeSlider").gameObject;
        framerateDropdown = GameObject.Find("FramerateDropdown").transform.Find("Dropdown").gameObject;
        viewDistDropdown = GameObject.Find("ViewDistDropdown").transform.Find("Dropdown").gameObject;
        resolutionDropdown = GameObject.Find("ResolutionDropdown").transform.Find("Dropdown").gameObject;
        bloomDropdown = GameObject.Find("BloomDropdown").transform.Find("Dropdown").gameObject;
        ccDropdown = GameObject.Find("ColorCorrectDropdown").transform.Find("Dropdown").gameObject;

        background = transform.Find("Background");
        soundManager = GameObject.Find("SoundManagers").transform;

        GameObject.Find("Settings").SetActive(false);
        if (!inGame)
        {
            GameObject.Find("Customizer").SetActive(false);
            GameObject.Find("CustomizerCanvas").SetActive(false);
        }
        if (inGame)
        {
            transform.Find("MainView").gameObject.SetActive(false);
        }

        volumeSlider.GetComponent<Slider>().value = Settings.volume;
        // Raising volumeChanged makes VolumeTuner apply the stored volume on its next Update.
        Settings.volumeChanged = true;

        // Widths 1366, 1920 and 3840 map to indices 0, 1 and 2; any other width leaves the
        // dropdown unchanged. SetValueWithoutNotify keeps SetResolution from firing.
        if (Settings.width == 1366)
        {
            resolutionDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(0);
        }
        else if (Settings.width == 1920)
        {
            resolutionDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(1);
        }
        else if (Settings.width == 3840)
        {
            resolutionDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(2);
        }
        Screen.SetResolution(Settings.width, Settings.height, true);

        if (Settings.framerate == 30)
        {
            framerateDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(0);
        }
        else if (Settings.framerate == 60)
        {
            framerateDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(1);
        }
        Application.targetFrameRate = Settings.framerate;

        // With vSync on, index 2 replaces the framerate index set above, matching SetFramerate
        // where 2 means 60 with vSync.
        if (Settings.vSync)
        {
            framerateDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(2);
        }
        // While vSyncCount is non-zero, Unity ignores targetFrameRate.
        QualitySettings.vSyncCount = Settings.vSync ? 1 : 0;

        if (Settings.viewDistance == 20)
        {
            viewDistDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(0);
        }
        else if (Settings.viewDistance == 25)
        {
            viewDistDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(1);
        }
        else if (Settings.viewDistance == 30)
        {
            viewDistDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(2);
        }
        Camera.main.farClipPlane = Settings.viewDistance;
        // Keeps the cloud render target one unit inside the far clip plane; a view distance of 25
        // places it at z 24.
        Camera.main.transform.Find("CloudRenderTarget").localPosition = new Vector3(0, 0, Settings.viewDistance - 1);

        // 0, 0.5 and 1 are exact in float, so values set or parsed as these compare equal; any
        // other value leaves the dropdown unchanged.
        if(Settings.bloomfactor == 0)
        {
            bloomDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(0);
        }
        else if(Settings.bloomfactor == 0.5f)
        {
            bloomDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(1);
        }
        else if (Settings.bloomfactor == 1)
        {
            bloomDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(2);
        }

        if(Settings.ccFactor == 0)
        {
            ccDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(0);
        }
        else if (Settings.ccFactor == 0.5f)
        {
            ccDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(1);
        }
        else if (Settings.ccFactor == 1)
        {
            ccDropdown.GetComponent<Dropdown>().SetValueWithoutNotify(2);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape flips the main view and always hides the settings panel.
        if (inGame && Input.GetKeyDown(KeyCode.Escape))
        {
            //Deactivate all other views
            transform.Find("MainView").gameObject.SetActive(!transform.Find("MainView").gameObject.activeSelf);
            transform.Find("Settings").gameObject.SetActive(false);
        }

        if (fadeOut)
        {
            FadeOut();
        }

        // FadeOut runs first in the same Update, so the scene loads on the frame whose step sets
        // alpha to 1 and lifts fadeCount to scaledFade + 1. Build index 0 follows in game; 1 or 2
        // follows from the main menu.
        if (fadeOut && IsFaded())
        {
            if (!inGame && !playMarathon)
            {
                SceneManager.LoadScene(1);
            }
            else if(!inGame && playMarathon)
            {
                SceneManager.LoadScene(2);
            }
            else if(inGame)
            {
                SceneManager.LoadScene(0);
            }
        }
    }

    private void FadeOut()
    {
        // Alpha rises from 0 to 1 while the speaker factor falls from 1 to 0; with scaledFade 60,
        // step 30 gives alpha 30/60 = 0.5 and volume factor 0.5.
        if(fadeCount <= scaledFade)
        {
            background.GetComponent<Image>().color = new Color(background.GetComponent<Image>().color.r, background.GetComponent<Image>().color.g, background.GetComponent<Image>().color.b, (float)fadeCount / scaledFade);
            soundManager.GetComponent<VolumeTuner>().SetVolume(1f - (float)fadeCount / scaledFade);
            fadeCount++;
        }
    }

    private bool IsFaded()
    {
        if (fadeCount > scaledFade)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void PlayGame()
    {
        // Calls made while a fade is running are ignored, so a second click does not restart the
        // count.
        if (!fadeOut)
        {
            transform.Find("MainView").gameObject.SetActive(false);
            fadeCount = 0;
            fadeOut = true;
            // The fade length is recomputed from FpsTimer each time a fade starts.
            scaledFade = FPS.GetComponent<FpsTimer>().ScaleFrames(fade);
        }
    }

    public void PlayMarathon()
    {
        transform.Find("MainView").gameObject.SetActive(false);
        fadeCount = 0;
        fadeOut = true;
        scaledFade = FPS.GetComponent<FpsTimer>().ScaleFrames(fade);
        playMarathon = true;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void SetVolume()
    {
        // volumeChanged lets VolumeTuner reapply the level, and settingsChanged lets UserPrefs
        // save it.
        Settings.volume = volumeSlider.GetComponent<Slider>().value;
        Debug.Log(Settings.volume);
        Settings.settingsChanged = true;
        Settings.volumeChanged = true;
    }

    public void SetFramerate()
    {
        // Indices 0 and 1 pick 30 or 60 without vSync, 2 picks 60 with vSync; any other index
        // keeps the previous values but still applies and flags them.
        if (framerateDropdown.GetComponent<Dropdown>().value == 0)
        {
            Settings.framerate = 30;
            Settings.vSync = false;
        }
        else if (framerateDropdown.GetComponent<Dropdown>().value == 1)
        {
            Settings.framerate = 60;
            Settings.vSync = false;
        }
        else if (framerateDropdown.GetComponent<Dropdown>().value == 2)
        {
            Settings.framerate = 60;
            Settings.vSync = true;
        }
        Debug.Log(Settings.framerate);
        Debug.Log(Settings.vSync);
        
        Application.targetFrameRate = Settings.framerate;
        QualitySettings.vSyncCount = Settings.vSync ? 1 : 0;
        Settings.settingsChanged = true;
    }

    public void SetResolution()
    {
        // Each index maps to a fixed 16:9 size shown full screen.
        if (resolutionDropdown.GetComponent<Dropdown>().value == 0)
        {
            Settings.width = 1366;
            Settings.height = 768;
        }
        else if (resolutionDropdown.GetComponent<Dropdown>().value == 1)
        {
            Settings.width = 1920;
            Settings.height = 1080;
        }
        else if (resolutionDropdown.GetComponent<Dropdown>().value == 2)
        {
            Settings.width = 3840;
            Settings.height = 2160;
        }
        Debug.Log(Settings.width);
        Debug.Log(Settings.height);

        Screen.SetResolution(Settings.width, Settings.height, true);
        Settings.settingsChanged = true;
    }

    public void SetViewDist()
    {
        // Reverse of the mapping in Start: indices 0, 1 and 2 give 20, 25 and 30.
        if (viewDistDropdown.GetComponent<Dropdown>().value == 0)
        {
            Settings.viewDistance = 20;
        }
        else if (viewDistDropdown.GetComponent<Dropdown>().value == 1)
        {
            Settings.viewDistance = 25;
        }
        else if (viewDistDropdown.GetComponent<Dropdown>().value == 2)
        {
            Settings.viewDistance = 30;
        }
        Camera.main.farClipPlane = Settings.viewDistance;
        Camera.main.transform.Find("CloudRenderTarget").localPosition = new Vector3(0, 0, Settings.viewDistance - 1);

        Debug.Log(Settings.viewDistance);
        Settings.settingsChanged = true;
    }

    public void SetBloom()
    {
        // The bloom factor is only stored and flagged here; this class does not apply it to
        // rendering, and the same holds for the colour-correction factor below.
        if (bloomDropdown.GetComponent<Dropdown>().value == 0)
        {
            Settings.bloomfactor = 0;
        }
        else if (bloomDropdown.GetComponent<Dropdown>().value == 1)
        {
            Settings.bloomfactor = 0.5f;
        }
        else if (bloomDropdown.GetComponent<Dropdown>().value == 2)
        {
            Settings.bloomfactor = 1;
        }
        Settings.settingsChanged = true;
    }

    public void SetColorCorrect()
    {
        if (ccDropdown.GetComponent<Dropdown>().value == 0)
        {
            Settings.ccFactor = 0;
        }
        else if (ccDropdown.GetComponent<Dropdown>().value == 1)
        {
            Settings.ccFactor = 0.5f;
        }
        else if (ccDropdown.GetComponent<Dropdown>().value == 2)
        {
            Settings.ccFactor = 1;
        }
        Settings.settingsChanged = true;
    }
}
