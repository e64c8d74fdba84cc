/*
 * Pops an object in and out with an overshooting scale animation and switches its whole child tree
 * on or off partway through. TriggerAnimation queues a toggle; once the current run is finished,
 * Update flips the direction, recomputes frame counts through FpsTimer and restarts, while Animate
 * steps the scale once per frame. Start prepares a first run itself, so the animation for the
 * inspector's isActive plays at once, with unscaled frame counts and no delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScalePresent : MonoBehaviour
{
    private int scaledAnim;
    [SerializeField]
    private int animFrames = 20;
    private int frameCount;
    [SerializeField]
    private float bouncePart = 0.8f;
    [SerializeField]
    private int delay;
    private int scaledDelay;
    private int delayCount;
    [SerializeField]
    private int deactivateAt =1;
    [SerializeField]
    private bool isActive;
    [SerializeField]
    private bool lockX;
    [SerializeField]
    private bool lockY;
    [SerializeField]
    private bool lockZ;
    [SerializeField]
    private bool queueAnimation = true;
    private Vector3 originScale;
    private Vector3 scaleFactor;
    private Transform FPS;
    private int queuedAnimations;



    void Start()
    {       
        FPS = GameObject.Find("FPS").transform;
        originScale = transform.localScale;
        if (isActive)
        {
            // An object starting active is shrunk to zero on its unlocked axes; the first queued
            // toggle therefore flips it inactive.
            transform.localScale = new Vector3(lockX ? originScale.x : 0, lockY ? originScale.y : 0, lockZ ? originScale.z : 0);
        }
        SetActiveAll(transform, isActive);
        // Each run grows for a bouncePart share of frames and shrinks for the rest, so net growth
        // is bouncePart minus the remainder; with 20 frames and 0.8, netGrowth is 0.6 and each
        // step is originScale / 12.
        float netGrowth = bouncePart - (1 - bouncePart);

        scaledAnim = animFrames;
        scaledDelay = delay;

        // bouncePart of 0.5 makes netGrowth zero and the factors infinite.
        scaleFactor = new Vector3(originScale.x / (scaledAnim * netGrowth), originScale.y / (scaledAnim * netGrowth), originScale.z / (scaledAnim * netGrowth));

        if (lockX)
        {
            scaleFactor.x = 0;
        }
        if (lockY)
        {
            scaleFactor.y = 0;
        }
        if (lockZ)
        {
            scaleFactor.z = 0;
        }


    }

    private void InitFactors()
    {
        float netGrowth = bouncePart - (1 - bouncePart);

        // Frame counts pass through FpsTimer.ScaleFrames each time a queued toggle starts, so
        // later runs can differ in length from the first.
        scaledAnim = FPS.GetComponent<FpsTimer>().ScaleFrames(animFrames);
        scaledDelay = FPS.GetComponent<FpsTimer>().ScaleFrames(delay);

        scaleFactor = new Vector3(originScale.x / (scaledAnim * netGrowth), originScale.y / (scaledAnim * netGrowth), originScale.z / (scaledAnim * netGrowth));

        if (lockX)
        {
            scaleFactor.x = 0;
        }
        if (lockY)
        {
            scaleFactor.y = 0;
        }
        if (lockZ)
        {
            scaleFactor.z = 0;
        }
    }

    void Update()
    {
        // A run takes scaledAnim + 1 stepped frames after its delay; the queue is read only once
        // the run is over, so toggles never interrupt a running animation.
        if (!IsFinished())
        {
            Animate();
        }
        else
        {
            if(queuedAnimations > 0)
            {
                Debug.Log("Read queue");
                InitFactors();
                isActive = !isActive;
                frameCount = 0;
                delayCount = scaledDelay;
                queuedAnimations--;
            }
        }
    }

    public void ForceEndOnClosed()
    {
        Debug.Log("Force end on closed");
        if(isActive)
        {
            // Leaves exactly one pending toggle while showing, so repeated calls hide once instead
            // of piling up; when hidden or hiding, pending toggles are dropped.
            queuedAnimations = 1;
        }
        else if(!isActive)
        {
            queuedAnimations = 0;
        }
    }

    public void TriggerAnimation()
    {
        if(queueAnimation)
        {
            queuedAnimations++;
            Debug.Log("Queue animation");
        }
        else
        {
            // Without queueing at most one toggle waits, and calls made while one is pending are
            // ignored.
            if(queuedAnimations == 0)
            {
                queuedAnimations = 1;
                Debug.Log("Do one animation");
            }
        }
    }

    private void SetActiveAll(Transform transform, bool active)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
            // Renderers without a sprite keep their enabled state, so empty images stay hidden
            // when the tree is switched on.
            if (child.GetComponent<UnityEngine.UI.Image>() != null && child.GetComponent<UnityEngine.UI.Image>().sprite != null)
            {
                child.GetComponent<UnityEngine.UI.Image>().enabled = active;
            }
            if (child.GetComponent<SpriteRenderer>() != null && child.GetComponent<SpriteRenderer>().sprite != null)
            {
                child.GetComponent<SpriteRenderer>().enabled = active;
            }
            SetActiveAll(child, active);
        }
    }

    private void Animate()
    {
        if (delayCount <= 0)
        {
            if (isActive)
            {
                // Showing with 20 frames and 0.8: frames below 16 grow to about 16/12 of
                // originScale, frames between 16 and 20 shrink back, and frame 20 snaps to
                // originScale; a frame equal to midwayPos changes nothing.
                float midwayPos = scaledAnim * bouncePart;
                if (frameCount < midwayPos)
                {
                    transform.localScale += scaleFactor;
                }
                else if (frameCount > midwayPos && frameCount < scaledAnim)
                {
                    transform.localScale -= scaleFactor;
                }
            }
            else
            {
                // Hiding mirrors this: a short grow for about the first 4 of 20 frames, then a
                // long shrink to near zero, and frame scaledAnim snaps to zero except on locked
                // axes.
                float midwayPos = scaledAnim * (1 - bouncePart);
                if (frameCount < midwayPos)
                {
                    transform.localScale += scaleFactor;
                }
                else if (frameCount > midwayPos && frameCount < scaledAnim)
                {
                    transform.localScale -= scaleFactor;
                }
            }


            // Children switch off deactivateAt frames before a hide ends, and switch on
            // deactivateAt frames into a show.
            if (!isActive && frameCount == scaledAnim - deactivateAt)
            {
                SetActiveAll(transform, isActive);
            }
            else if (!isActive && frameCount == scaledAnim)
            {
                transform.localScale = Vector3.zero;
                if (lockX)
                {
                    transform.localScale = new Vector3(originScale.x, transform.localScale.y, transform.localScale.z);
                }
                if (lockY)
                {
                    
                    transform.localScale = new Vector3(transform.localScale.x, originScale.y, transform.localScale.z);
                }
                if (lockZ)
                {
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, originScale.z);
                }
            }
            else if (isActive && frameCount == deactivateAt)
            {
                SetActiveAll(transform, isActive);
            }
            else if (isActive && frameCount == scaledAnim)
            {
                transform.localScale = originScale;
            }
            frameCount++;
        }
        else
        {
            delayCount--;
        }
        
    }

    public bool IsFinished()
    {
        return frameCount > scaledAnim;
    }

    public bool IsActive()
    {
        // Reads the first child's active state rather than the direction field, so it needs at
        // least one child and lags the direction during a run.
        return transform.GetChild(0).gameObject.activeSelf;
    }
}
