/*
 * Links three ColorPicker children to character parts: eyes, a hull group of arms, body and head,
 * and a front belly part. Start unlocks swatches in each picker, a fixed set plus more for each
 * tier of Settings.currentLevel and Settings.marathonCount, then reselects the colors saved in
 * Settings. Update polls each picker's change flag and, on a change, recolors that group and
 * stores the color back into Settings as hex. Reselection has to follow unlocking, since PickColor
 * ignores locked swatches.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharCustomization : MonoBehaviour
{
    private Transform eyeColor, hullColor, bellyColor;

    private List<Transform> hullColorParts = new List<Transform>();
    private List<Transform> eyeColorParts = new List<Transform>();
    private List<Transform> bellyColorParts = new List<Transform>();

    void Start()
    {
        eyeColor    = transform.Find("EyeColorPicker");
        hullColor   = transform.Find("PrimaryColorPicker");
        bellyColor  = transform.Find("SecondaryColorPicker");

        // Parts are looked up by name across the whole scene; a missing name makes Find return
        // null, and this line then throws.
        hullColorParts.Add(GameObject.Find("LeftArm").transform);
        hullColorParts.Add(GameObject.Find("RightArm").transform);
        hullColorParts.Add(GameObject.Find("Body").transform);
        hullColorParts.Add(GameObject.Find("Head").transform);

        eyeColorParts.Add(GameObject.Find("LeftEye").transform);
        eyeColorParts.Add(GameObject.Find("RightEye").transform);

        bellyColorParts.Add(GameObject.Find("Front").transform);

        //default colors
        eyeColor.GetComponent<ColorPicker>().UnlockColor(5);
        hullColor.GetComponent<ColorPicker>().UnlockColor(9);
        bellyColor.GetComponent<ColorPicker>().UnlockColor(9);

        // Tiers are cumulative because each check uses >=: at level 3 both the level-2 and level-3
        // sets unlock.
        if(Settings.currentLevel >= 2) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(1);
            hullColor.GetComponent<ColorPicker>().UnlockColor(4);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(8);
        }
        if(Settings.currentLevel >= 3) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(4);
            hullColor.GetComponent<ColorPicker>().UnlockColor(2);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(6);
        }
        if(Settings.currentLevel >= 4) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(10);
            hullColor.GetComponent<ColorPicker>().UnlockColor(5);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(2);
        }
        // With currentLevel 4 and marathonCount 6 together, every index from 1 to 10 ends up
        // unlocked in each picker.
        if(Settings.marathonCount >= 1) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(7);
            hullColor.GetComponent<ColorPicker>().UnlockColor(8);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(3);
        }
        if(Settings.marathonCount >= 2) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(9);
            hullColor.GetComponent<ColorPicker>().UnlockColor(10);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(7);
        }
        if(Settings.marathonCount >= 3) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(8);
            hullColor.GetComponent<ColorPicker>().UnlockColor(3);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(10);
        }
        if(Settings.marathonCount >= 4) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(2);
            hullColor.GetComponent<ColorPicker>().UnlockColor(1);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(5);
        }
        if(Settings.marathonCount >= 5) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(3);
            hullColor.GetComponent<ColorPicker>().UnlockColor(6);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(1);
        }
        if(Settings.marathonCount >= 6) {
            eyeColor.GetComponent<ColorPicker>().UnlockColor(6);
            hullColor.GetComponent<ColorPicker>().UnlockColor(7);
            bellyColor.GetComponent<ColorPicker>().UnlockColor(4);
        }

        // A saved color whose swatch is still locked, or that matches no swatch, selects nothing,
        // so the picker stays on white and reports no change.
        eyeColor.GetComponent<ColorPicker>().PickColorByHex(Settings.eyesColor);
        hullColor.GetComponent<ColorPicker>().PickColorByHex(Settings.hullColor);
        bellyColor.GetComponent<ColorPicker>().PickColorByHex(Settings.bellyColor);
    }

    void Update()
    {
        // HasChanged clears the flag as it reads it, so each change is seen once; the selections
        // made in Start are applied to the model on the first Update.
        if(eyeColor.GetComponent<ColorPicker>().HasChanged()) {
            Debug.Log("Eyes changed");
            Color selectedColor = eyeColor.GetComponent<ColorPicker>().GetSelection();
            
            foreach(Transform eyePart in eyeColorParts) {
                // Eyes take the color both as emission and as a doubled base color, while hull and
                // belly set the base color only.
                eyePart.GetComponent<Renderer>().material.SetColor("_EmissionColor", selectedColor);
                eyePart.GetComponent<Renderer>().material.color = selectedColor * 2f;
            }

            // ToHtmlStringRGB yields six hex digits without '#' or alpha, the same form
            // PickColorByHex matches, so Start can reselect it.
            Settings.eyesColor = ColorUtility.ToHtmlStringRGB(selectedColor);
            Settings.settingsChanged = true;
        }

        if(hullColor.GetComponent<ColorPicker>().HasChanged()) {
            Debug.Log("Hull changed");
            Color selectedColor = hullColor.GetComponent<ColorPicker>().GetSelection();

            foreach(Transform hullPart in hullColorParts) {
                hullPart.GetComponent<Renderer>().material.color = selectedColor;
            }

            Settings.hullColor = ColorUtility.ToHtmlStringRGB(selectedColor);
            Settings.settingsChanged = true;
        }

        if(bellyColor.GetComponent<ColorPicker>().HasChanged()) {
            Debug.Log("Belly changed");
            Color selectedColor = bellyColor.GetComponent<ColorPicker>().GetSelection();
            
            foreach(Transform bellyPart in bellyColorParts) {
                bellyPart.GetComponent<Renderer>().material.color = selectedColor;
            }

            Settings.bellyColor = ColorUtility.ToHtmlStringRGB(selectedColor);
            Settings.settingsChanged = true;
        }
    }
}
