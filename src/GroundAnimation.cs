using System.Collections.Generic;
using UnityEngine;

///<summary>
/// This script ensures the ground texture is animated when the player character walks upon it
///</summary>
public class GroundAnimation : MonoBehaviour
{
    [SerializeField] private float offset = 0.2f;   // Amplitude of animation
    [SerializeField] private int speed = 10;   // number of frames it takes for a full animation
    [SerializeField] private float area = 1.8f; // radius from the player's contact with the ground
    [SerializeField] private Transform groundContact;

    /// <summary>
    /// AnimationSet is a struct, so list entries are copies. Every change rebuilds the element and
    /// writes it back by index.
    /// </summary>
    private List<AnimationSet> animationSet = new List<AnimationSet>(); // holds various values associated with each animated object
    private int scaledSpeed;   // the speed of the animation occuring on any FPS
    private bool playerPresent;   // whether the player is standing on any animated object
    private Transform FPS;

	///<summary>
    /// This struct holds information about the objects that are animated
	///</summary>
    private struct AnimationSet
    {
        public Transform cube;
        public Vector3 origin;
        public int timer;
        public bool isActive;
    }

	///<summary>
    /// This function is run at the beginning of the script
    /// The iterates through the objects (ie square tiles that make up a ground object)
    /// and initializes their animated properties
	///</summary>
    void Start()
    {
        // Needs an object named "FPS" that carries an FpsTimer, or this line throws.
        FPS = GameObject.Find("FPS").transform;
        // The timer starts at int.MaxValue, above the 2 * scaledSpeed limit in Animate at any frame
        // rate, so tiles stay still until the player first reaches them.
        scaledSpeed = speed;
        foreach (Transform child in transform)
        {
            var v = new AnimationSet()
            {
                cube = child,
                timer = int.MaxValue,
                origin = child.position,
                isActive = false
            };
            animationSet.Add(v);
        }
    }


	///<summary>
    /// This function is run every frame
    /// It iterates through the animation sets, and determines which ones are close to the player
    /// They are then animated
	///</summary>
    void Update()
    {
        Vector3 playerPos = groundContact.position;
        bool hasPlayer = false;

        ///iterates through all the animationSets
        ///for each, it decides whether it the distance between the ground contact and its origin is less than the area
        ///if so, it will "turn on"
        for (int i = 0; i < animationSet.Count; i++)
        {
            // Distance is measured to the tile's rest position, not its displaced one.
            if ((playerPos - animationSet[i].origin).magnitude <= area)
            {
                // The timer restarts only when the tile turns active. Standing on a tile does not
                // restart it, so each arrival gives a single dip.
                if (!animationSet[i].isActive)
                {
                    animationSet[i] = new AnimationSet()
                    {
                        cube = animationSet[i].cube,
                        timer = 0,
                        origin = animationSet[i].origin,
                        isActive = true
                    };
                }
            }
            else
            {
                // The timer is kept on leaving, so a dip already running plays to the end.
                animationSet[i] = new AnimationSet()
                {
                    cube = animationSet[i].cube,
                    timer = animationSet[i].timer,
                    origin = animationSet[i].origin,
                    isActive = false
                };
            }

            if (animationSet[i].isActive)
            {
                hasPlayer = true;
            }
        }

        playerPresent = hasPlayer;

        // scaledSpeed is recomputed only when FpsTimer reports a change.
        if (FPS.GetComponent<FpsTimer>().HasChanged())
        {
            scaledSpeed = FPS.GetComponent<FpsTimer>().ScaleFrames(speed);
        }


        Animate();
    }

	///<summary>
    /// This function iterates through the animation sets (tiles) and animates the ones active
	///</summary>
    void Animate()
    {
        for (int i = 0; i < animationSet.Count; i++)
        {
            // Timer values 0 to 2 * scaledSpeed cover one full sine period. With speed 10 and
            // offset 0.2, the tile is at -0.2 at timer 5, at +0.2 at 15 and back at 0 at 20. It
            // then stops at int.MaxValue, so a later rescale does not start it again.
            if (animationSet[i].timer <= 2 * scaledSpeed)
            {
                Vector3 appliedOffset = new Vector3(0, offset * -Mathf.Sin((animationSet[i].timer) * (Mathf.PI / scaledSpeed)), 0);
                // Requires a Curvature component on the parent object.
                Vector3 offsetCurved = transform.parent.GetComponent<Curvature>().CurveYVec(animationSet[i].origin, appliedOffset);

                // Static objects never move, but their timer still advances.
                if (!gameObject.isStatic)
                {
                    animationSet[i].cube.position = animationSet[i].origin + offsetCurved;
                }
                animationSet[i] = new AnimationSet()
                {
                    cube = animationSet[i].cube,
                    timer = animationSet[i].timer < 2 * scaledSpeed ? animationSet[i].timer + 1 : int.MaxValue,
                    origin = animationSet[i].origin,
                    isActive = animationSet[i].isActive
                };
            }
        }
    }

    /// <summary>
    /// True when any tile was within area of groundContact in the last Update.
    /// </summary>
    public bool PlayerOnLevel()
    {
        return playerPresent;
    }
}
