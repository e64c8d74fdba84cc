using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the host for the title screen: builds its objects, runs frames through the stand-in's
/// loop, and does what a user does there through the widgets' own handlers.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources"));

        var title = new TitleScreen();
        Host.Frames(3);
        Console.WriteLine("== Options applied: " + Screen.width + "x" + Screen.height + ", " + Application.targetFrameRate
            + " fps, vSync " + QualitySettings.vSyncCount + ", view distance " + title.camera.farClipPlane);

        Console.WriteLine("== The user moves the volume slider to 0.5");
        title.volumeSlider.value = 0.5f;
        title.menu.SetVolume();
        Host.Frame();
        Console.WriteLine("== Speaker volumes: " + title.speakers[0].volume + ", " + title.speakers[1].volume);

        Console.WriteLine("== The user opens the customizer, tries a locked colour, then picks an unlocked one");
        title.customizer.SetActive(true);
        title.customizerCanvas.SetActive(true);
        Host.Frame();
        title.Picker("EyeColorPicker").PickColor(3);
        title.Picker("EyeColorPicker").PickColor(5);
        Host.Frame();
        Console.WriteLine("== Eye colour: " + title.PartColor("LeftEye") + ", saved as " + Settings.eyesColor);
        title.turnSlider.value = 0.75f;
        title.turntable.Rotate();
        Console.WriteLine("== Turntable at " + title.customizer.transform.GetChild(0).localEulerAngles);

        Console.WriteLine("== The user presses Play");
        title.menu.PlayGame();
        for (int i = 0; i < 1000 && Host.loadedScene < 0; i++)
        {
            Host.Frame();
        }
        Console.WriteLine("== Saved prefs.txt: " + File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "prefs.txt")));
        Console.WriteLine("== Scene requested: " + Host.loadedScene);
    }
}
