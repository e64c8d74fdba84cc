/*
 * Measures frame rate over windows of just over a quarter second, shows it on this object's UI
 * Text, and rescales frame counts by the ratio of measured to reference rate.
 */
using UnityEngine;

public class FpsTimer : MonoBehaviour
{
    [SerializeField]
    private int refFPS = 30, tolerate = 10;

    private float updateRate = 4.0f;
    private int frameCount;
    private float dt, fps;

    private bool changed;

    void Update()
    {
        frameCount++;
        dt += Time.deltaTime;
        if (dt > 1.0/updateRate)
        {   
            float prev = fps;
            fps = frameCount/dt;

            if(Mathf.Abs(prev - fps) >= tolerate) {
                changed = true;
            } else {
                changed = false;
            }

            frameCount = 0;
            // Each window starts at zero, since its frames are counted from zero too.
            dt = 0;
        }
        transform.GetComponent<UnityEngine.UI.Text>().text = ((int)fps).ToString();
    } 

    public int ScaleFrames(int frames) {
        // With fps 60 and refFPS 30, 60 frames become 120; before the first measurement fps is 0,
        // so the count is returned unchanged.
        int scaled = (int)(fps / refFPS * frames);
        if(scaled > 0) {
            return scaled;
        }
        return frames;
    }

    public bool HasChanged() {
        return changed;
    }
}
