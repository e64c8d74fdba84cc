using UnityEngine;

///<summary>
/// This script essentially rotates the drawn character in the direction he is moving
/// It also brings the character up/down when he moves up/down an inclined/declined slope
///<summary>
public class PlayerMovement : MonoBehaviour
{
	[SerializeField]private float velocity = 15f;	// basic character walking speed
	[SerializeField]private float xDamping = 0.8f;	// modifies the velocity, makes the x axis (left, right) movement slower than that on the z axis (forward, backward)
	[SerializeField]private float hover = 2.3f;		// The amount the character "hovers" above the surface just so he has room to move up/down slopes
	[SerializeField]private float hoverOsc = 0.2f;	// The amount he bounces on the y vector (only drawn, so as not to affect the character controller)
	[SerializeField]private float hoverSpeed = 0.05f;	// the time between the bounces
	[SerializeField]private float rotationDamping = 0.8f;	// modifies the scene rotation vector. Changes how much he rises on the slopes
	[SerializeField]private float facingBias = 0.5f;	// bias for the character's direction, once the x, y vector reaches a certain speed, the direction changes
	[SerializeField]private float playerTilt = 1f;		// the tilt of the character when he is moving left or right
	[SerializeField]private float armsTilt = 2f;		// the tilt of the character's arms when he moves left or right
	[SerializeField]private Transform charWrapper;		// instance of the parent game object
	[SerializeField]private Transform charArms;			// instance of the arms sub object

	/// <summary>
	/// Counts fixed steps. It keeps counting while frozen, so the bounce never stops.
	/// </summary>
	private int hoverCount;
	private Vector3 initWrapperRot;
	private Vector3 initArmsRot;
	private Vector3 facingDir = Vector3.zero;		// the direction the player is facing
	private bool freeze;						// if the character controller is frozen
	private Vector3 originCameraPos;				// the initial local position of the main camera
	private float camReposTimer = 5f;				// time in seconds it takes to reposition the camera
	private float camReposCounter;					// counter variable for the camera initialization

	private Vector3 worldMoveVec = Vector3.zero;	// aggregate x, y movement vector relative to the main plane
	private Vector3 deltaMoved = Vector3.zero;		// the displacement vector between updates of the character's position

	///<summary>
	///	Required unity function, occurs upon script creation
	//	Initiliazes the initial rotations and the initial camera position
	///<summary>	
	void Start()
	{
		initWrapperRot = charWrapper.localEulerAngles;
		initArmsRot = charArms.localEulerAngles;
		originCameraPos = Camera.main.transform.localPosition;
	}

	///<summary>
	///	Required unity function, occurs every fixed segment
	///	Manages the "bouncing" of the character sprites
	///<summary>					
	void FixedUpdate()
	{
		//the bounce follows a sin wave
		charWrapper.localPosition = new Vector3(0, (float)System.Math.Sin(hoverSpeed * hoverCount) * hoverOsc, 0);
		// The phase is hoverSpeed * hoverCount radians. At 0.05, one bounce takes about 126 fixed
		// steps, roughly 2.5 s at the default 0.02 s step.
		hoverCount++;
	}

	///<summary>
	///	Required unity function, occurs every frame
	///	Manages the movement and any aesthetics of the character controller
	///<summary>			
	void Update()
	{
		// While frozen, worldMoveVec and deltaMoved keep their last values.
		if (!freeze)
		{
			// The camera snaps back to its start position every camReposTimer seconds.
			// ToggleFreeze restarts this count.
			camReposCounter += Time.deltaTime;
			if(camReposCounter >= camReposTimer)
			{
				Camera.main.transform.localPosition = originCameraPos;
				Debug.Log("Reposition camera");
				camReposCounter = 0;
			}

			// Holds the old position here. The end of Update turns it into old minus new position.
			deltaMoved = transform.position;
			Vector3 moveVec = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));

			moveVec *= velocity;
			// At full input, x is 15 * 0.8 = 12 while z stays 15.
			moveVec.x *= xDamping;

			// Facing updates only at speeds of at least velocity * facingBias (7.5 by default).
			// Below that, the last facing is kept.
			if (moveVec.magnitude >= velocity * facingBias)
			{
				facingDir = Quaternion.LookRotation(moveVec.normalized).eulerAngles;
			}

			// The roll is minus planar speed times tilt. Full forward gives -15 degrees for the
			// body and -30 for the arms.
			charWrapper.localEulerAngles = initWrapperRot + facingDir + new Vector3(0, 0, (-new Vector2(moveVec.x, moveVec.z).magnitude) * playerTilt);
			charArms.localEulerAngles = initArmsRot + new Vector3(0, 0, (-new Vector2(moveVec.x, moveVec.z).magnitude) * armsTilt);

			//In order to ensure that the "bending" of the earth does not affect our character controller, we must also account for the bending
			//by bending our movement vector
			//Our "shadow" is then used to scale the following "bends", this "shadow" sits on the plane formed by x and y
			//The y component scales the x component of movement
			//The z component is the "shadow" of y versus z, scaling up the forward movement and down the vertical
			//The sum of these three (unadjusted x, x scaled, y scaled, z scaled, moveVec now has 4 components, technically 5 including unscaled y) is the final movement vector
			//The result is movement on a curved plane
			//
			//		x <=== (if moving along the x axis) 
			//		|\
			//		|_\Z  (Z is along the surface of the sphere) <=== If I were to move along this vector, my sprite would be glued to the surface of the sphere
			//		|
			//		x  (This is my actual position vector) <= This is the actual movement vector my sprite must take
			//
			//The sum of the two vectors results in the movement vector along the curved plane
			//		x<===
			//		|\
			//		|_\
			//		|
			//		x
			//
			//The y vector is the vector pointed towards the center of the spherical object. 
			//It can thus be used to calculate the radius at which any on object is currently on.

			//		              |_ _ _ _ _ _ _ _ _ _ 
			// 			           |       ||       |                                      Surface of sphere
			//           _,´`.     |		  ||	  |                                      _,´`.
			//		   ,'      `. 	|	      ||	  |								   ,'      `.
			//		 ,v          `,  |		  ||	  |					              ,v          `,
			//		,'\_          \  |		  ||	  |                               ,'\_          \
			//		 \___::------`-/-´/      ==       `-´----`                        \___::------`-/-´/<=== This is the player's vector on the sphere, components will be prepped for calculation
			//		       v- - - -v / The	  ||	   / ^ - - - ^								       v- - - -v |
			//		       |       |/  Midpoint of ||player|`,===== Radius												  |    | |<===Subtract radius and distance from center from this vector to get the amount to be displaced
			//		  	  `._   _,'   this sphere   ||	   \_,.'								    `._   _,'
			//		  	     `~~´      _  *   *  _   ||			    						     	  `~~´ |
			//		                                  `- - - - - `- - - - - - - - - - - - - - - - - - -´< Total distance from the Center


			Vector3 gravityVector = GameObject.Find("Ground").GetComponent<Curvature>().GetGravityVector(transform.position);
			// For example, a z of 0.5 gives 0.5 * 90 * 0.8 = 36 degrees.
			float playerXRot = gravityVector.z * 90 * rotationDamping;
			// Overwrites the world rotation each frame, leaving only the x tilt.
			transform.eulerAngles = new Vector3(-playerXRot, 0, 0);

			// Needs an object named "Ground" with a Curvature component. It is looked up three
			// times each frame.
			float distFromCenter = GameObject.Find("Ground").GetComponent<Curvature>().GetMidDistance(transform.position);
			float radius = GameObject.Find("Ground").GetComponent<Curvature>().GetRadius();

			// Only the input is scaled to per-frame distance. The height correction added next is
			// a distance and is applied whole in one frame.
			moveVec *= Time.deltaTime;
			// The gap to the target height radius + hover. With radius 100, hover 2.3 and distance
			// 101, it adds 1.3.
			moveVec.y += radius + hover - distFromCenter;
			// Captured before bending, so it holds flat input plus the height correction.
			worldMoveVec = moveVec;

			// Both parts carry moveVec.x, so the summed x is twice the input x.
			Vector3 vecXZ = new Vector3(moveVec.x, moveVec.z * gravityVector.z, moveVec.z * -gravityVector.y);
			Vector3 vecY = new Vector3(moveVec.x, moveVec.y * -gravityVector.y, moveVec.y * -gravityVector.z);

			moveVec = vecXZ + vecY;

			// Requires a CharacterController. Collisions can shorten the actual move.
			GetComponent<CharacterController>().Move(moveVec);
			deltaMoved -= transform.position;
		}
	}

	///<summary>
	///	Returns the current state of the character controller
	///<summary>	
	public bool IsFrozen()
	{
		return freeze;
	}

	///<summary>
	///	Manages character controller state toggling
	///<summary>	
	public void ToggleFreeze()
	{
		camReposCounter = 0;
		freeze = !freeze;
		Debug.Log("Freeze char: " + freeze);
	}

	///<summary>
	///	Gets the most recent x, y movement vector
	///<summary>	
	public Vector3 GetWorldMove()
	{
		return worldMoveVec;
	}

	///<summary>
	///	Gets the delta moved, the updated position - the previous position
	///<summary>	
	public Vector3 GetDeltaMoved()
	{
		return deltaMoved;
	}
}
