/*
 * Raises a minigame board into view while the camera pans to it, and lowers it again, tracked by
 * an integer state: 0 closed, 1 rising, 2 playing, 3 lowering, 5 finished. ToggleMinigame starts
 * the camera pan and resets frameCounter. Update then moves this object's parent by frameVec each
 * frame for scaledAnim + 1 frames, and on the next frame toggles whichever of PlayerBit,
 * PlayerControl or SlideCube sits on minigameController. While playing, Update switches to 5 once
 * that minigame reports it is finished. Frame counts are rescaled through FpsTimer only when the
 * board is not mid-move.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Minigame : MonoBehaviour
{
    [SerializeField]
    private Transform focusPoint;

    [SerializeField]
    private Transform posPoint;

    [SerializeField]
    private Transform minigameController;

    [SerializeField]
    private int animFrames = 20;

    [SerializeField]
    private int panFrames = 15;

    /// <summary>
    /// Full travel of the board; Start lowers it by this amount, so a full rise restores the placed
    /// position.
    /// </summary>
    private Vector3 moveableVec = new Vector3(0, 0.7f, 0);
    private Vector3 frameVec = Vector3.zero;

    private Transform moveable;

    private int scaledAnim;
    private int scaledPan;
    /// <summary>
    /// Counts frames since the last toggle. Update increments it in every state, so only the first
    /// scaledAnim + 2 frames after a toggle have an effect.
    /// </summary>
    private int frameCounter = 0;

    private int state = 0; //0: ready & closed, 1: animating, 2: playing, 3: closing, 5: finished

    PlayerBit bitRoadMinigame;
    PlayerControl labyrinthMinigame;
    SlideCube puzzleMinigame;

    Transform FPS;

    // Start is called before the first frame update
    void Start()
    {
        FPS = GameObject.Find("FPS").transform;

        scaledAnim = animFrames;
        scaledPan = panFrames;

        // The parent moves, carrying this object and its siblings together.
        moveable = transform.parent;
        moveable.localPosition -= moveableVec; //move down
        // Step per frame, so that scaledAnim + 1 steps cover the whole travel; for example 0.7
        // over 20 + 1 frames gives 0.0333 per frame.
        frameVec = moveableVec / (scaledAnim + 1);

        bitRoadMinigame = minigameController.GetComponent<PlayerBit>();
        labyrinthMinigame = minigameController.GetComponent<PlayerControl>();
        puzzleMinigame = minigameController.GetComponent<SlideCube>();
    }

    // Update is called once per frame
    void Update()
    {
        // Rescaling is limited to states 0, 2 and 5, so the step size never changes partway
        // through a rise or fall, which would leave the board off its end position.
        if (IsReadyToAnimate() && FPS.GetComponent<FpsTimer>().HasChanged())
        {
            scaledAnim = FPS.GetComponent<FpsTimer>().ScaleFrames(animFrames);
            scaledPan = FPS.GetComponent<FpsTimer>().ScaleFrames(panFrames);
            frameVec = moveableVec / (scaledAnim + 1);
        }

        if (state == 2) //playing
        {
            // State 5 is reachable only from playing; the first non-null minigame that reports
            // finished sets it.
            if (bitRoadMinigame != null && bitRoadMinigame.IsFinished()){
                state = 5;
            }
            else if (labyrinthMinigame != null && labyrinthMinigame.IsFinished())
            {
                state = 5;
            }
            else if (puzzleMinigame != null && puzzleMinigame.IsFinished())
            {
                state = 5;
            }
        }

        // With scaledAnim 20, frames 0 through 20 each add frameVec, 21 steps of 0.7/21 that sum
        // to 0.7, and frame 21 switches to playing.
        if (frameCounter <= scaledAnim && state == 1) //Animate up
        {
            moveable.localPosition += frameVec;
        }
        else if (frameCounter == scaledAnim + 1 && state == 1)
        {
            state = 2;
            // Only the first non-null component is toggled, checked in the order PlayerBit,
            // PlayerControl, SlideCube.
            if (bitRoadMinigame != null)
            {
                bitRoadMinigame.ToggleActive();
            }
            else if (labyrinthMinigame != null)
            {
                labyrinthMinigame.ToggleActive();
            }
            else if (puzzleMinigame != null)
            {
                puzzleMinigame.ToggleActive();
            }
        }
        else if (frameCounter <= scaledAnim && state == 3) //Animate down
        {
            moveable.localPosition -= frameVec;
        }
        else if(frameCounter == scaledAnim +1 && state == 3)
        {
            // Closing from state 5 also lands here, so IsFinished is false again once the board is
            // lowered. The same component is toggled a second time.
            state = 0;
            if (bitRoadMinigame != null)
            {
                bitRoadMinigame.ToggleActive();
            }
            else if (labyrinthMinigame != null)
            {
                labyrinthMinigame.ToggleActive();
            }
            else if (puzzleMinigame != null)
            {
                puzzleMinigame.ToggleActive();
            }
        }
        frameCounter++;
    }

    public bool IsFinished()
    {
        //When minigame finished
        if (state == 5)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsReadyToAnimate()
    {
        if (state == 0 || state == 2 || state == 5)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ToggleMinigame()
    {
        // Opening needs state 0 and an idle CameraPan on the main camera; closing is allowed from
        // 2 or 5 under the same camera check. The pan lasts scaledPan frames.
        if (state == 0 && Camera.main.GetComponent<CameraPan>().IsReadyToAnimate()) //if idle 
        {
            Debug.Log("Open minigame");
            Camera.main.GetComponent<CameraPan>().PanTo(posPoint.position, focusPoint.position, scaledPan); //Start animation
            frameCounter = 0;
            state = 1;
        }
        else if (state == 2 || state == 5)
        {
            if (Camera.main.GetComponent<CameraPan>().IsReadyToAnimate())
            {
                Debug.Log("Close minigame");
                Camera.main.GetComponent<CameraPan>().PanToLast(); //Start animation
                frameCounter = 0;
                state = 3;
            }
        }
    }
}
