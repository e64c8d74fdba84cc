/*
 * Colours named model parts from the hex strings in Settings when the scene starts. Four parts
 * take the hull colour, two take the eye colour and one takes the belly colour. Parts are found by
 * global object name, so each name must be unique and active in the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Paintjob : MonoBehaviour
{
    private List<Transform> hullColorParts = new List<Transform>();
    private List<Transform> eyeColorParts = new List<Transform>();
    private List<Transform> bellyColorParts = new List<Transform>();

    // Start is called before the first frame update
    void Start()
    {
        hullColorParts.Add(GameObject.Find("LeftArm").transform);
        hullColorParts.Add(GameObject.Find("RightArm").transform);
        hullColorParts.Add(GameObject.Find("Body").transform);
        hullColorParts.Add(GameObject.Find("Head").transform);

        eyeColorParts.Add(GameObject.Find("LeftEye").transform);
        eyeColorParts.Add(GameObject.Find("RightEye").transform);

        bellyColorParts.Add(GameObject.Find("Front").transform);

        Debug.Log("Eyes changed");
        Color newColor = Color.clear;
        // Settings keeps the hex digits without "#", so it is added before parsing.
        ColorUtility.TryParseHtmlString("#" + Settings.eyesColor, out newColor); //Equals HEX
        foreach (Transform child in eyeColorParts)
        {
            // Eyes get the parsed colour as emission and twice it as the base colour; every
            // channel, alpha included, is doubled.
            child.GetComponent<Renderer>().material.SetColor("_EmissionColor", newColor);
            child.GetComponent<Renderer>().material.color = newColor * 2.0f;
        }

        Debug.Log("Hull changed");
        Color newHullColor = Color.clear;
        ColorUtility.TryParseHtmlString("#" + Settings.hullColor, out newHullColor); //Equals HEX
        foreach (Transform child in hullColorParts)
        {
            // Hull parts get the parsed colour unchanged, without emission.
            child.GetComponent<Renderer>().material.color = newHullColor;
        }

        Debug.Log("Belly changed");
        Color newBellyColor = Color.clear;
        ColorUtility.TryParseHtmlString("#" + Settings.bellyColor, out newBellyColor); //Equals HEX
        foreach (Transform child in bellyColorParts)
        {
            child.GetComponent<Renderer>().material.color = newBellyColor;
        }
    }
}
