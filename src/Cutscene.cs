/*
 * Plays a UI slideshow once ToggleActive switches it on. It starts with a fade-in of the caption
 * background, and of this object's Image when fadeIn is set. Then, for each sprite, it runs a
 * crossfade from FrontImage to BackImage and a hold, both while panning. A closing fade of
 * everything follows, and then the object deactivates itself. Durations are frame counts,
 * optionally rescaled through the FpsTimer on the object named FPS so that playback time depends
 * less on frame rate, and Space skips to the closing fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Cutscene : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> images;
    [SerializeField]
    private List<Vector3> panning;
    [SerializeField]
    private int showFrames = 60, transitionFrames = 30;

    /// <summary>
    /// frameCount counts frames within the current phase and restarts at 0 on each phase change;
    /// scaledShow and scaledTrans are the hold and crossfade lengths in use.
    /// </summary>
    private int scaledShow, scaledTrans, frameCount;
    private bool isShow = true;
    private Transform frontImage, backImage;
    /// <summary>
    /// showIndex stays -1 until the first crossfade, then indexes images, panning and the caption
    /// arrays; reaching images.Count ends the slideshow.
    /// </summary>
    private int showIndex = -1;
    private bool init = true;

    [SerializeField]
    private string textReference;
    private Transform text, background;
    private bool isFinished;

    [SerializeField]
    private bool stabilizeFramerate = true;
    private Transform FPS;

    [SerializeField]
    private int warmUp = 40;
    private int warmUpCount;

    [SerializeField]
    private bool fadeIn;

    private bool isActive;

    void Awake()
    {
        FPS         = GameObject.Find("FPS").transform;

        scaledShow  = showFrames;
        scaledTrans = transitionFrames;

        frontImage  = transform.Find("FrontImage");
        backImage   = transform.Find("BackImage");

        background  = transform.Find("Background");
        text        = background.transform.Find("Text");

        // An empty textReference means no captions: the caption box is hidden, and the closing
        // fade leaves it alone.
        if(textReference == "") {
            text.gameObject.SetActive(false);
            background.gameObject.SetActive(false);            
        }
    }

    public void ToggleActive() {
        isActive = !isActive;

        // Without stabilization there is no warm-up, so durations are scaled from the rate
        // measured at activation, or left unscaled if FpsTimer has no reading yet.
        if(!stabilizeFramerate) {
            scaledShow  = FPS.GetComponent<FpsTimer>().ScaleFrames(showFrames);
            scaledTrans = FPS.GetComponent<FpsTimer>().ScaleFrames(transitionFrames);
        }
    }

    void Update()
    {

        if(isActive) {
            warmUpCount++;
            // Because of ==, this rescale runs once, after warmUp active frames have let the
            // FpsTimer measure the rate while the cutscene is up; while stabilizing, frames up to
            // warmUp do not advance the cutscene.
            if(warmUpCount == warmUp) {
                scaledShow  = FPS.GetComponent<FpsTimer>().ScaleFrames(showFrames);
                scaledTrans = FPS.GetComponent<FpsTimer>().ScaleFrames(transitionFrames);
            }
            
            if(warmUpCount > warmUp || !stabilizeFramerate) {

                frameCount++;

                if(!isFinished) {

                    // Skipping jumps to the closing fade with its count restarted.
                    if(Input.GetKeyDown(KeyCode.Space)) {
                        isFinished = true;
                        frameCount = 0;
                    }

                    if(isShow && init && frameCount <= scaledShow) {
                        if(fadeIn) {
                            GetComponent<Image>().color = new Color(
                                GetComponent<Image>().color.r, 
                                GetComponent<Image>().color.g,
                                GetComponent<Image>().color.b,
                                ((float)frameCount)/((float)scaledShow)
                            );
                        }

                        // Background alpha rises to 0.82, not 1: with scaledShow 60, frame 30
                        // gives 30/60 × 0.82 = 0.41.
                        background.GetComponent<Image>().color = new Color(
                            background.GetComponent<Image>().color.r,
                            background.GetComponent<Image>().color.g,
                            background.GetComponent<Image>().color.b,
                            ((float)frameCount)/((float)scaledShow) * .82f
                        );
                    }
                    else if(isShow && init && frameCount >= scaledShow) {
                        // frameCount is not reset here, so the first crossfade starts at once:
                        // with scaledShow 60, the fade ends on frame 60, init clears on frame 61
                        // and the first sprite loads on frame 62.
                        init = false;
                    }
                    else if(isShow && frameCount >= scaledShow) {
                        // Ends a hold: the next sprite goes into BackImage for the crossfade to
                        // reveal, and running past the last sprite starts the closing fade
                        // instead.
                        isShow = false;
                        frameCount = 0;
                        
                        showIndex++;
                        if(showIndex < images.Count) {
                            backImage.GetComponent<Image>().sprite = images[showIndex];
                        } else {
                            isFinished = true;
                            frameCount = 0;
                        }
                    }
                    else if(!isShow && frameCount <= scaledTrans) {
                        // Front alpha falls from 1 to 0 as back alpha rises from 0 to 1; with
                        // scaledTrans 30, frame 15 gives 0.5 for both.
                        frontImage.GetComponent<Image>().color = new Color(
                            frontImage.GetComponent<Image>().color.r, 
                            frontImage.GetComponent<Image>().color.g,
                            frontImage.GetComponent<Image>().color.b,
                            ((float)scaledTrans - (float)frameCount)/((float)scaledTrans)
                        );

                        backImage.GetComponent<Image>().color = new Color(
                            backImage.GetComponent<Image>().color.r, 
                            backImage.GetComponent<Image>().color.g,
                            backImage.GetComponent<Image>().color.b,
                            ((float)frameCount)/((float)scaledTrans)
                        );
                    }
                    else if(!isShow && frameCount >= scaledTrans) {
                        isShow = true;
                        frameCount = 0;

                        // The revealed sprite moves to the front at full alpha and the back is
                        // emptied, so FrontImage shows the current slide during the hold.
                        frontImage.GetComponent<Image>().sprite = backImage.GetComponent<Image>().sprite;
                        frontImage.GetComponent<Image>().color = new Color(
                            frontImage.GetComponent<Image>().color.r, 
                            frontImage.GetComponent<Image>().color.g,
                            frontImage.GetComponent<Image>().color.b,
                            1f
                        );
                        backImage.GetComponent<Image>().sprite  = null;

                        // Caption arrays are indexed by showIndex, so each needs at least as many
                        // entries as images.
                        if(textReference == "intro") {
                            text.GetComponent<Text>().text  = EnumsConstans.CUTSCENE_INTRO_TEXTS[showIndex];
                        } else if(textReference == "outro") {
                            text.GetComponent<Text>().text  = EnumsConstans.CUTSCENE_OUTRO_TEXTS[showIndex];
                        }
                    }
                    
                    // Each slide's panning entry is a per-frame offset added to both images on
                    // every frame of its crossfade and hold, so total drift grows with the scaled
                    // durations; panning needs an entry for each image.
                    if(showIndex >= 0 && showIndex < images.Count) {
                        RectTransform rect = frontImage.GetComponent<RectTransform>();
                        rect.position = rect.position + panning[showIndex];
                        
                        rect = backImage.GetComponent<RectTransform>();
                        rect.position = rect.position + panning[showIndex];
                    }

                }
                else {
                    // Every alpha is driven from 1 down to 0 over scaledTrans frames regardless of
                    // its prior value, with the background again capped at 0.82.
                    if(frameCount <= scaledTrans) {

                        if(textReference != "") {
                            background.GetComponent<Image>().color = new Color(
                                background.GetComponent<Image>().color.r,
                                background.GetComponent<Image>().color.g,
                                background.GetComponent<Image>().color.b,
                                ((float)scaledTrans - (float)frameCount)/((float)scaledTrans) * .82f
                            );

                            text.GetComponent<Text>().color = new Color(
                                text.GetComponent<Text>().color.r,
                                text.GetComponent<Text>().color.g,
                                text.GetComponent<Text>().color.b,
                                ((float)scaledTrans - (float)frameCount)/((float)scaledTrans)
                            );
                        }
                            
                        frontImage.GetComponent<Image>().color = new Color(
                            frontImage.GetComponent<Image>().color.r, 
                            frontImage.GetComponent<Image>().color.g,
                            frontImage.GetComponent<Image>().color.b,
                            ((float)scaledTrans - (float)frameCount)/((float)scaledTrans)
                        );

                        backImage.GetComponent<Image>().color = new Color(
                            backImage.GetComponent<Image>().color.r, 
                            backImage.GetComponent<Image>().color.g,
                            backImage.GetComponent<Image>().color.b,
                            ((float)scaledTrans - (float)frameCount)/((float)scaledTrans)
                        );

                        GetComponent<Image>().color = new Color(
                            GetComponent<Image>().color.r, 
                            GetComponent<Image>().color.g,
                            GetComponent<Image>().color.b,
                            ((float)scaledTrans - (float)frameCount)/((float)scaledTrans)
                        );


                    } else {
                        transform.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
