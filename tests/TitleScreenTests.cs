/*
 * Drives the title screen through a slash-separated prefs line of thirteen fields. A test seeds
 * the line with SavePrefs or leaves the default, builds objects, advances frames through Host,
 * then checks the static Settings, the UI controls, the applied engine state, or the line read
 * back with Prefs(). A change reaches the line only on a later frame, and only when
 * Settings.settingsChanged is raised. Some tests call Host.Reset midway and expect the line saved
 * before it to be loaded again.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsFileTests : SceneTest
{
    [Fact]
    public void LoadsTheThirteenFieldsAndWritesThemBackWhenChanged()
    {
        // Field order, as the asserts below map it: volume, width, height, framerate, vSync,
        // viewDistance, currentLevel, marathonCount, bloomfactor, ccFactor, then the eye, hull and
        // belly colours.
        SavePrefs("0.3/1366/768/30/False/20/3/2/0.5/0/FF0000/00FF00/0000FF");
        Make("Prefs", (Transform)null, typeof(UserPrefs));
        Host.Frame();

        Assert.Equal((0.3f, 1366, 768, 30, false, 20), (Settings.volume, Settings.width, Settings.height, Settings.framerate, Settings.vSync, Settings.viewDistance));
        Assert.Equal((3, 2, 0.5f, 0f), (Settings.currentLevel, Settings.marathonCount, Settings.bloomfactor, Settings.ccFactor));
        Assert.Equal(("FF0000", "00FF00", "0000FF"), (Settings.eyesColor, Settings.hullColor, Settings.bellyColor));

        // Raising the flag makes the next frame rewrite the line. Only the seventh field changes,
        // from 3 to 4, and the flag is expected to be cleared afterwards.
        Settings.currentLevel = 4;
        Settings.settingsChanged = true;
        Host.Frame();
        Assert.Equal("0.3/1366/768/30/False/20/4/2/0.5/0/FF0000/00FF00/0000FF", Prefs());
        Assert.False(Settings.settingsChanged);
    }

    [Fact]
    public void WithoutAFileTheDefaultLineIsWrittenAndTheDefaultsStay()
    {
        // On a machine whose culture writes decimals with a comma, too.
        var culture = CultureInfo.CurrentCulture;
        // Under de-DE a float formatted with the current culture would read 0,8, so the expected
        // lines pin the decimal point whatever the culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Make("Prefs", (Transform)null, typeof(UserPrefs));
            Host.Frame();
            Assert.Equal("0.8/1920/1080/60/true/25/1/0/1/1/002DFF/FFFFFF/FFFFFF", Prefs());
            Assert.Equal((0.8f, 1920, 60, true, 1, "002DFF"), (Settings.volume, Settings.width, Settings.framerate, Settings.vSync, Settings.currentLevel, Settings.eyesColor));
            Settings.settingsChanged = true;
            Host.Frame();
            // The default line is written verbatim with lowercase true, while a rewrite formats
            // the bool as True; otherwise the two lines match.
            Assert.Equal("0.8/1920/1080/60/True/25/1/0/1/1/002DFF/FFFFFF/FFFFFF", Prefs());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}

public class OptionsTests : SceneTest
{
    [Fact]
    public void StartMirrorsHidesAndAppliesTheSettings()
    {
        SavePrefs("0.4/1366/768/30/False/20/1/0/0.5/0/002DFF/FFFFFF/FFFFFF");
        var title = new TitleScreen();
        Host.Frame();

        Assert.Equal(0.4f, title.volumeSlider.value);
        // Indices are read in DropdownNames order. Per the handler tests, 1366 by 768 is
        // resolution index 0, and 30 fps without vSync is framerate index 0.
        Assert.Equal(new[] { 0, 0, 0, 1, 0 }, System.Array.ConvertAll(TitleScreen.DropdownNames, d => title.dropdowns[d].value));
        Assert.False(title.settings.activeSelf || title.customizer.activeSelf || title.customizerCanvas.activeSelf);
        Assert.Equal((30, 0, 1366, 768), (Application.targetFrameRate, QualitySettings.vSyncCount, Screen.width, Screen.height));
        Assert.Equal(20, title.camera.farClipPlane);
        // The cloud render target sits one unit inside the far clip plane: view distance 20 gives
        // z 19, and 30 gives 29 in the next test.
        Assert.Equal(new Vector3(0, 0, 19), title.camera.transform.Find("CloudRenderTarget").localPosition);
    }

    [Fact]
    public void EachHandlerStoresAppliesAndSavesItsValue()
    {
        var title = new TitleScreen();
        Host.Frame();

        // Each control value is set before its handler is called. Expected mapping: framerate 0 is
        // 30 fps without vSync, resolution 2 is 3840 by 2160, view distance 2 is 30, bloom 0
        // stores 0, and colour correction 1 stores 0.5.
        title.volumeSlider.value = 0.25f;
        title.menu.SetVolume();
        title.dropdowns["FramerateDropdown"].value = 0;
        title.menu.SetFramerate();
        title.dropdowns["ResolutionDropdown"].value = 2;
        title.menu.SetResolution();
        title.dropdowns["ViewDistDropdown"].value = 2;
        title.menu.SetViewDist();
        title.dropdowns["BloomDropdown"].value = 0;
        title.menu.SetBloom();
        title.dropdowns["ColorCorrectDropdown"].value = 1;
        title.menu.SetColorCorrect();
        Assert.True(Settings.settingsChanged && Settings.volumeChanged);
        Assert.Equal((30, 0, 3840, 2160, 30f), (Application.targetFrameRate, QualitySettings.vSyncCount, Screen.width, Screen.height, title.camera.farClipPlane));
        Assert.Equal(29, title.camera.transform.Find("CloudRenderTarget").localPosition.z);

        // The handlers only mark the settings changed; the saved line changes on this frame.
        Host.Frame();
        Assert.Equal("0.25/3840/2160/30/False/30/1/0/0/0.5/002DFF/FFFFFF/FFFFFF", Prefs());
    }

    [Fact]
    public void DropdownIndicesMapBothWays()
    {
        var title = new TitleScreen();
        Host.Frame();
        title.dropdowns["ResolutionDropdown"].value = 0;
        title.menu.SetResolution();
        title.dropdowns["FramerateDropdown"].value = 2;
        title.menu.SetFramerate();
        Assert.Equal((1366, 768, 60, true, 1), (Settings.width, Settings.height, Settings.framerate, Settings.vSync, QualitySettings.vSyncCount));
        Host.Frame();

        Host.Reset();
        title = new TitleScreen();
        // vSyncCount is zeroed before start, so the 1 asserted below can only come from the
        // reloaded line: framerate index 2, which is 60 fps with vSync.
        QualitySettings.vSyncCount = 0;
        Host.Frame();
        Assert.Equal((1366, 1), (Screen.width, QualitySettings.vSyncCount));
        Assert.Equal(0, title.dropdowns["ResolutionDropdown"].value);
        Assert.Equal(2, title.dropdowns["FramerateDropdown"].value);
    }
}

public class VolumeTests : SceneTest
{
    [Fact]
    public void SpeakersFollowTheVolumeAndTheFade()
    {
        var title = new TitleScreen();
        Make("Radio", title.speakers[0].gameObject, typeof(AudioSource));
        SavePrefs("0.5/1920/1080/60/true/25/1/0/1/1/002DFF/FFFFFF/FFFFFF");
        Host.Frame();
        // With saved volume 0.5 the first speaker is expected at 0.5 and the second at half that,
        // 0.25. The radio under the first speaker stays at 1.
        Assert.Equal((0.5f, 0.25f, 1f), (title.speakers[0].volume, title.speakers[1].volume, GameObject.Find("Radio").GetComponent<AudioSource>().volume));
        Assert.False(Settings.volumeChanged);

        // The tuner's value multiplies what the volume set: 0.5 × 0.5 gives 0.25, and 0.25 × 0.5
        // gives 0.125.
        GameObject.Find("SoundManagers").GetComponent<VolumeTuner>().SetVolume(0.5f);
        Assert.Equal((0.25f, 0.125f), (title.speakers[0].volume, title.speakers[1].volume));
    }
}

public class LeavingTests : SceneTest
{
    [Fact]
    public void PlayFadesOverTheScaledFramesThenLoadsTheStory()
    {
        var title = new TitleScreen();
        Host.Frames(20);
        title.menu.PlayGame();
        // At the default frame time, 100 frames do not finish the fade, so no scene is loaded
        // (-1).
        Host.Frames(100);
        Assert.Equal(-1, Host.loadedScene);

        Host.Reset();
        title = new TitleScreen();
        // At 1/30 s per frame the load comes after more than 50 frames but by 70. That is between
        // about 1.67 s and 2.33 s of game time after PlayGame, and by then the background is
        // opaque and the speaker silent.
        Host.frameTime = 1f / 30f;
        Host.Frames(20);
        title.menu.PlayGame();
        Host.Frames(50);
        Assert.Equal(-1, Host.loadedScene);
        Host.Frames(20);
        var background = title.menu.transform.Find("Background").GetComponent<Image>();
        Assert.Equal((1f, 0f), (background.color.a, title.speakers[0].volume));
        Assert.Equal(1, Host.loadedScene);
    }

    [Fact]
    public void MarathonLoadsSceneTwoTheInGameMenuSceneZeroAndQuitQuits()
    {
        var title = new TitleScreen();
        Host.Frame();
        title.menu.PlayMarathon();
        Host.Frames(200);
        Assert.Equal(2, Host.loadedScene);

        Host.Reset();
        title = new TitleScreen();
        // Set writes the inGame field by name before the first frame, so start already runs in the
        // in-game mode.
        Set(title.menu, "inGame", true);
        Host.Frame();
        title.menu.PlayGame();
        Host.Frames(200);
        Assert.Equal(0, Host.loadedScene);

        title.menu.QuitGame();
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void EscapeInGameTogglesTheMainViewAndHidesTheSettings()
    {
        var title = new TitleScreen();
        Set(title.menu, "inGame", true);
        Host.Frame();
        var mainView = title.menu.transform.Find("MainView").gameObject;
        Assert.False(mainView.activeSelf);

        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.True(mainView.activeSelf);
        title.settings.SetActive(true);
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.False(mainView.activeSelf || title.settings.activeSelf);
    }
}

public class ColourTests : SceneTest
{
    /// <summary>
    /// Both customizer objects are activated only after the first frame, so start has already run
    /// with them hidden.
    /// </summary>
    private static TitleScreen OpenCustomizer()
    {
        var title = new TitleScreen();
        Host.Frame();
        title.customizer.SetActive(true);
        title.customizerCanvas.SetActive(true);
        Host.Frame();
        return title;
    }

    [Fact]
    public void PickingAnUnlockedColourPaintsTheCharacterAndStoresIt()
    {
        var title = OpenCustomizer();
        var hull = title.Picker("PrimaryColorPicker");
        // Hull swatch 4 is expected to be unlocked at default progress and to store FFFFFF.
        hull.PickColor(4);
        Host.Frame();
        Assert.Equal("FFFFFF", Settings.hullColor);

        Settings.settingsChanged = false;
        title.Picker("EyeColorPicker").PickColor(5);
        Host.Frame();
        // The right eye's colour is the picked colour doubled; the left eye gets it undoubled, as
        // emission.
        Assert.Equal(new Color(0, 0.176470593f, 1, 1) * 2f, title.PartColor("RightEye"));
        Assert.Equal(new Color(0, 0.176470593f, 1, 1), GameObject.Find("LeftEye").GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Assert.Equal("002DFF", Settings.eyesColor);
        Assert.True(Settings.settingsChanged);
        // Child 11 of the picker is expected to move onto the picked swatch, child 5.
        Assert.Equal(title.customizerCanvas.transform.Find("EyeColorPicker").GetChild(5).position,
            title.customizerCanvas.transform.Find("EyeColorPicker").GetChild(11).position);
    }

    [Fact]
    public void ColoursUnlockByProgressAndTheSavedOnesArePickedAgain()
    {
        var title = OpenCustomizer();
        // Default progress, level 1 with no marathon runs, leaves eye swatches 1 and 7 locked.
        Assert.True(title.Unlocked("EyeColorPicker", 5) && title.Unlocked("PrimaryColorPicker", 9) && title.Unlocked("SecondaryColorPicker", 9));
        Assert.False(title.Unlocked("EyeColorPicker", 1) || title.Unlocked("EyeColorPicker", 7));
        Assert.Equal(new Color(1, 1, 1, 1), title.PartColor("Body"));

        Host.Reset();
        // Level 2 with one marathon run unlocks eye swatches 1 and 7 and hull swatch 4, but not
        // eye swatch 9. The saved hull colour 00FF00 is painted on the head.
        SavePrefs("0.8/1920/1080/60/true/25/2/1/1/1/002DFF/00FF00/FFFFFF");
        title = OpenCustomizer();
        Assert.True(title.Unlocked("EyeColorPicker", 1) && title.Unlocked("EyeColorPicker", 7) && title.Unlocked("PrimaryColorPicker", 4));
        Assert.False(title.Unlocked("EyeColorPicker", 9));
        Assert.Equal(new Color(0, 1, 0, 1), title.PartColor("Head"));
    }

    [Fact]
    public void FinishingTheStoryUnlocksMoreThanReachingLevelThree()
    {
        // At level 3, eye swatch 4 opens but eye 10 and hull 5 stay locked. Level 4 opens those
        // two and secondary swatch 2.
        SavePrefs("0.8/1920/1080/60/true/25/3/0/1/1/002DFF/FFFFFF/FFFFFF");
        var title = OpenCustomizer();
        Assert.True(title.Unlocked("EyeColorPicker", 4));
        Assert.False(title.Unlocked("EyeColorPicker", 10) || title.Unlocked("PrimaryColorPicker", 5));

        Host.Reset();
        SavePrefs("0.8/1920/1080/60/true/25/4/0/1/1/002DFF/FFFFFF/FFFFFF");
        title = OpenCustomizer();
        Assert.True(title.Unlocked("EyeColorPicker", 10) && title.Unlocked("PrimaryColorPicker", 5) && title.Unlocked("SecondaryColorPicker", 2));
    }

    [Fact]
    public void PaintjobPaintsTheSavedColoursAtStart()
    {
        (Settings.eyesColor, Settings.hullColor, Settings.bellyColor) = ("FF0000", "00FF00", "0000FF");
        // Paintjob runs here without the title screen: every part renderer gets a fresh material
        // before the first frame.
        foreach (string part in TitleScreen.Parts)
        {
            Make(part, (Transform)null, typeof(MeshRenderer)).GetComponent<Renderer>().material = new Material();
        }
        Make("Character", (Transform)null, typeof(Paintjob));
        Host.Frame();
        // Multiplying a Color by 2 scales alpha too, hence (2, 0, 0, 2) for the eyes. Arms take
        // the hull colour and the front takes the belly colour.
        Assert.Equal(new Color(2, 0, 0, 2), GameObject.Find("LeftEye").GetComponent<Renderer>().material.color);
        Assert.Equal(new Color(0, 1, 0, 1), GameObject.Find("LeftArm").GetComponent<Renderer>().material.color);
        Assert.Equal(new Color(0, 0, 1, 1), GameObject.Find("Front").GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void TheTurntableFollowsTheSlider()
    {
        var title = OpenCustomizer();
        // Slider 0 turns the customizer's first child to 120 degrees about y; slider 1 turns it to
        // 240.
        title.turnSlider.value = 0;
        title.turntable.Rotate();
        Assert.Equal(120, title.customizer.transform.GetChild(0).localEulerAngles.y, 3);
        title.turnSlider.value = 1;
        title.turntable.Rotate();
        Assert.Equal(240, title.customizer.transform.GetChild(0).localEulerAngles.y, 3);
    }
}

public class ProgressTests : SceneTest
{
    [Fact]
    public void LevelsBeforeTheCurrentOneShowTheDoneSprite()
    {
        // Current level 3 marks Level_2 done but not Level_3, and the marathon count 7 is shown as
        // text.
        SavePrefs("0.8/1920/1080/60/true/25/3/7/1/1/002DFF/FFFFFF/FFFFFF");
        var title = new TitleScreen();
        Host.Frame();
        Assert.Equal(title.doneSprite, GameObject.Find("Level_2").GetComponent<Image>().sprite);
        Assert.Null(GameObject.Find("Level_3").GetComponent<Image>().sprite);
        Assert.Equal("7", GameObject.Find("RepeatNumber").GetComponent<Text>().text);
    }
}
