/*
 * Keeps Settings in a slash-separated text file through TextIO. Awake reads the file, or writes
 * the default line if there is none, then parses the line into Settings. On each Update where
 * settingsChanged is set, the line is rebuilt from Settings and written back. The parsing and
 * building methods must keep the same field order: volume, width, height, framerate, vSync, view
 * distance, level, marathon count, bloom, colour correction, then the three colours.
 */
using UnityEngine;
using System;
using System.Globalization;


public class UserPrefs : MonoBehaviour
{
    string filename = "prefs.txt";
    /// <summary>
    /// Default line used when no file exists; its 13 fields follow the order WriteSettings parses.
    /// </summary>
    string prefs = "0.8/1920/1080/60/true/25/1/0/1/1/002DFF/FFFFFF/FFFFFF";

    private void Awake()
    {
        if (TextIO.FileExists(filename) == true)
        {
            prefs = TextIO.ReadText(filename); //Load prefs
            Debug.Log("Reading prefs");
        }
        else
        {
            Debug.Log("Creating prefs");
            TextIO.WriteText(prefs, filename); //Save initial prefs
        }
        WriteSettings();
    }

    private void WriteSettings()
    {
        Debug.Log("Writing settings with: " + prefs);

        // A line with fewer than 13 fields, or a field that fails to parse, throws partway
        // through, leaving the earlier fields already applied.
        string[] newPrefs = prefs.Split('/');

        // Decimals are read with a dot whatever the machine's culture, as the default line and
        // ReadSettings write them.
        Settings.volume = float.Parse(newPrefs[0], CultureInfo.InvariantCulture);
        Settings.width = int.Parse(newPrefs[1]);
        Settings.height = int.Parse(newPrefs[2]);
        Settings.framerate = int.Parse(newPrefs[3]);
        // bool.Parse ignores case, so the "True" written by bool.ToString reads back correctly.
        Settings.vSync = bool.Parse(newPrefs[4]);
        Settings.viewDistance = int.Parse(newPrefs[5]);
        Settings.currentLevel = int.Parse(newPrefs[6]);
        Settings.marathonCount = int.Parse(newPrefs[7]);
        Settings.bloomfactor = float.Parse(newPrefs[8], CultureInfo.InvariantCulture);
        Settings.ccFactor = float.Parse(newPrefs[9], CultureInfo.InvariantCulture);

        Settings.eyesColor = newPrefs[10];
        Settings.hullColor = newPrefs[11];
        Settings.bellyColor = newPrefs[12];
    }

    private void ReadSettings()
    {
        prefs = "";
        // Invariant culture writes a dot decimal, matching the invariant parse in WriteSettings.
        prefs += Settings.volume.ToString(CultureInfo.InvariantCulture) + "/";
        prefs += Settings.width.ToString() + "/";
        prefs += Settings.height.ToString() + "/";
        prefs += Settings.framerate.ToString() + "/";
        prefs += Settings.vSync.ToString() + "/";
        prefs += Settings.viewDistance.ToString() + "/";
        prefs += Settings.currentLevel.ToString() + "/";
        prefs += Settings.marathonCount.ToString() + "/";
        prefs += Settings.bloomfactor.ToString(CultureInfo.InvariantCulture) + "/";
        prefs += Settings.ccFactor.ToString(CultureInfo.InvariantCulture) + "/";
        prefs += Settings.eyesColor + "/";
        prefs += Settings.hullColor + "/";
        prefs += Settings.bellyColor;

        Debug.Log("Reading settings to: " + prefs);
    }

    private void UpdatePrefs() //Update userprefs
    {
        Debug.Log("Updating prefs");

        TextIO.WriteText(prefs, filename); //Save updated prefs
    }


    private void Update()
    {
        // Saves at most once per frame however many setters ran, then clears the flag.
        if(Settings.settingsChanged)
        {
            ReadSettings();
            UpdatePrefs();
            Settings.settingsChanged = false;
        }
    }
}
