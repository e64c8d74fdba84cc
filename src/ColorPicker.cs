/*
 * Turns the UI swatch children of this object into a color palette with one moving selector and a
 * read-once change flag. Callers use 1-based swatch indices, and a swatch can be selected only
 * after UnlockColor has cleared the sprite on its first child.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    private List<Transform> colorsBox = new List<Transform>();
    private List<Color> colors = new List<Color>();
    private Transform selector;

    private Color selectedColor = Color.white;
    private bool hasChanged;

    void Awake() {
        // Child 0 and the last child are skipped, and the second-to-last child is the selector;
        // with 13 children, children 1 to 10 become swatches 1 to 10 and child 11 is the selector.
        for(int i=1; i<transform.childCount-2; i++) {
            colorsBox.Add(transform.GetChild(i));
            colors.Add(transform.GetChild(i).GetComponent<UnityEngine.UI.Image>().color);
        }
        selector = transform.GetChild(transform.childCount-2);
    }

    void Update()
    {
        
    }

    public void PickColorByHex(string hexCode) {
        for(int i=0; i<colors.Count; i++) {
            if(ColorUtility.ToHtmlStringRGB(colors[i]) == hexCode) {
                PickColor(i+1);
            }
        }
    }

    public void PickColor(int index) {
        if(colorsBox[index-1].GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite == null) {
            Debug.Log("Color " + index + " selected");
            selectedColor = colors[index-1];
            selector.transform.position = colorsBox[index-1].position;
            hasChanged = true;
        }
    }

    public bool HasChanged() {
        bool flag = hasChanged;
        hasChanged = false;
        return flag;
    }

    public void UnlockColor(int index) {
        colorsBox[index-1].GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = null;
        colorsBox[index-1].GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.clear;
    }

    public Color GetSelection() {
        return selectedColor;
    }
}
