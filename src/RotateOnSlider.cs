/*
 * Rotate sets the first child's Y angle from a slider: with magnitude 120, values 0, 0.5 and 1
 * give 120°, 0° and −120°.
 */
using UnityEngine;

public class RotateOnSlider : MonoBehaviour
{
    [SerializeField]
    private Transform slider;
    [SerializeField]
    private float magnitude = 120;

    void Start()
    {
    }

    void Update()
    {

    }

    public void Rotate()
    {
        transform.GetChild(0).localRotation = Quaternion.Euler(0, -(slider.GetComponent<UnityEngine.UI.Slider>().value - 0.5f) * 2 * magnitude, 0);
    }
}
