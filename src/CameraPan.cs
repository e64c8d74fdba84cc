/*
 * Moves the camera smoothly over a set number of frames: PanTo and PanToLast store an origin and
 * target pose, Update interpolates between them, and a finished pan records its origin so
 * PanToLast can return there.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraPan : MonoBehaviour
{
    private int animFrame;
    private bool animate;
    private Vector3 lastPos = Vector3.zero;
    private Quaternion lastRot = Quaternion.identity;
    private Vector3 originPos = Vector3.zero;
    private Quaternion originRot = Quaternion.identity;
    private Vector3 targetPos = Vector3.zero;
    private Quaternion targetRot = Quaternion.identity;
    private int velocity;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (animate)
        {
            if (animFrame <= velocity)
            {
                // Progress is counted in frames, not time: with vel 60 the pose steps through t =
                // 0, 1/60, … 1 over 61 frames, landing exactly on the target, and the next frame
                // ends the pan.
                transform.position =  Vector3.Lerp(originPos, targetPos, (float)animFrame/ (float)velocity);
                transform.rotation = Quaternion.Lerp(originRot, targetRot, (float)animFrame / (float)velocity);
                animFrame++;
            }
            else
            {
                animate = false;
                lastPos = originPos;
                lastRot = originRot;
            }
            
        }
    }

    public void PanTo(Vector3 position, Vector3 lookAt, int vel)
    {
        // The target rotation is found by briefly placing the camera at the target and calling
        // LookAt, then restoring the start pose.
        originPos = transform.position;
        originRot = transform.rotation;
        targetPos = position;
        transform.position = targetPos;
        transform.LookAt(lookAt);
        targetRot = transform.rotation;
        transform.rotation = originRot;
        transform.position = originPos;
        velocity = vel;
        animate = true;
        animFrame = 0;
    }

    public void PanToLast()
    {
        originPos = transform.position;
        originRot = transform.rotation;
        // Keeps the velocity from the last PanTo; when this pan ends, lastPos becomes this pan's
        // start, so calling it again swings back.
        targetPos = lastPos;
        targetRot = lastRot;
        animate = true;
        animFrame = 0;
    }

    public bool IsReadyToAnimate()
    {
        return !animate;
    }
}
