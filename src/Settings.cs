/*
 * Holds static values shared across scenes by the menu, the prefs loader and other components;
 * UserPrefs overwrites them from its file on Awake. The two Changed flags are raised by setters
 * and cleared by UserPrefs and VolumeTuner.
 */
using UnityEngine;

public class Settings
{
    public static float volume = 0.8f;
    public static int framerate = 60;
    public static bool vSync = true;
    public static int viewDistance = 25;
    public static int width = 1920;
    public static int height = 1080;
    public static int currentLevel = 1;
    public static int marathonCount = 0;
    public static float bloomfactor = 1;
    public static float ccFactor = 1;
    public static bool settingsChanged = false;
    public static bool volumeChanged = false;
    /// <summary>
    /// Colours are hex digits without "#"; Paintjob prepends it.
    /// </summary>
    public static string eyesColor = "002DFF";
    public static string hullColor = "FFFFFF";
    public static string bellyColor = "FFFFFF";
}
