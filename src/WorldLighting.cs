/*
 * Sets this object's Light color from a serialized list by level index, starting at index 0, and
 * writes it only when the color differs.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldLighting : MonoBehaviour
{
    [SerializeField]
    private List<Color> lightColors;

    void Start()
    {
        SetColor(0);
    }

    public void SetColor(int index) {
        if(transform.GetComponent<Light>().color != lightColors[index]){ 
            transform.GetComponent<Light>().color = lightColors[index];
        }
    }

    public Color GetColor(int index) {
        return lightColors[index];
    }
}
