using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the title screen's scene (scene 0) holds for its scripts: the objects that
/// they look up, by the names that they use, with the real components.
/// </summary>
public class TitleScreen
{
    public static readonly string[] Palette = { "FF0000", "FF8000", "FFFF00", "00FF00", "002DFF", "8000FF", "FF00FF", "00FFFF", "FFFFFF", "000000" };
    public static readonly string[] DropdownNames = { "FramerateDropdown", "ViewDistDropdown", "ResolutionDropdown", "BloomDropdown", "ColorCorrectDropdown" };
    public static readonly string[] Parts = { "LeftArm", "RightArm", "Body", "Head", "LeftEye", "RightEye", "Front" };

    public Menu menu;
    public Slider volumeSlider, turnSlider;
    public Dictionary<string, Dropdown> dropdowns = new Dictionary<string, Dropdown>();
    public GameObject settings, customizer, customizerCanvas;
    public RotateOnSlider turntable;
    public Camera camera;
    public List<AudioSource> speakers = new List<AudioSource>();
    public Sprite doneSprite = new Sprite { name = "Done" };

    public static GameObject Make(string name, Transform parent, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent);
        return go;
    }

    public TitleScreen()
    {
        var cam = Make("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        camera = cam.GetComponent<Camera>();
        Make("CloudRenderTarget", cam.transform, typeof(CloudRenderTarget));
        Make("FPS", null, typeof(Text), typeof(FpsTimer));
        Make("Prefs", null, typeof(UserPrefs));
        var sound = Make("SoundManagers", null, typeof(VolumeTuner));
        foreach (string speaker in new[] { "MusicSpeaker", "ClickSpeaker" })
        {
            speakers.Add(Make(speaker, sound.transform, typeof(AudioSource)).GetComponent<AudioSource>());
        }
        speakers[1].volume = 0.5f;

        menu = Make("Menu", null, typeof(Menu)).GetComponent<Menu>();
        var mainView = Make("MainView", menu.transform);
        Make("Background", menu.transform, typeof(Image)).GetComponent<Image>().color = Color.clear;
        var progress = Make("Progress", mainView.transform, typeof(ProgressTracker));
        foreach (string level in new[] { "Level_1", "Level_2", "Level_3", "DoneImage" })
        {
            Make(level, progress.transform, typeof(Image));
        }
        progress.transform.Find("DoneImage").GetComponent<Image>().sprite = doneSprite;
        Host.SetField(progress.GetComponent<ProgressTracker>(), "levelDoneImage", progress.transform.Find("DoneImage").GetComponent<Image>());
        Make("RepeatNumber", progress.transform, typeof(Text));

        settings = Make("Settings", menu.transform);
        volumeSlider = Make("VolumeSlider", settings.transform, typeof(Slider)).GetComponent<Slider>();
        foreach (string dropdown in DropdownNames)
        {
            dropdowns[dropdown] = Make("Dropdown", Make(dropdown, settings.transform).transform, typeof(Dropdown)).GetComponent<Dropdown>();
        }

        customizerCanvas = Make("CustomizerCanvas", null, typeof(CharCustomization));
        var locked = new Sprite { name = "Lock" };
        foreach (string picker in new[] { "EyeColorPicker", "PrimaryColorPicker", "SecondaryColorPicker" })
        {
            var p = Make(picker, customizerCanvas.transform, typeof(ColorPicker));
            Make("Title", p.transform);
            for (int i = 0; i < Palette.Length; i++)
            {
                var swatch = Make("Color" + (i + 1), p.transform, typeof(Image));
                swatch.transform.position = new Vector3(i, 0, 0);
                ColorUtility.TryParseHtmlString("#" + Palette[i], out swatch.GetComponent<Image>().color);
                Make("Lock", swatch.transform, typeof(Image)).GetComponent<Image>().sprite = locked;
            }
            Make("Selector", p.transform);
            Make("Frame", p.transform);
        }
        turnSlider = Make("TurnSlider", customizerCanvas.transform, typeof(Slider)).GetComponent<Slider>();

        customizer = Make("Customizer", null, typeof(RotateOnSlider));
        turntable = customizer.GetComponent<RotateOnSlider>();
        Host.SetField(turntable, "slider", turnSlider.transform);
        var character = Make("Character", customizer.transform);
        foreach (string part in Parts)
        {
            Make(part, character.transform, typeof(MeshRenderer)).GetComponent<Renderer>().material = new Material { name = part };
        }
    }

    public Color PartColor(string part) => GameObject.Find(part).GetComponent<Renderer>().material.color;

    public ColorPicker Picker(string name) => customizerCanvas.transform.Find(name).GetComponent<ColorPicker>();

    /// <summary>
    /// Whether the swatch's lock overlay is gone.
    /// </summary>
    public bool Unlocked(string picker, int index) =>
        customizerCanvas.transform.Find(picker).GetChild(index).GetChild(0).GetComponent<Image>().sprite == null;
}
