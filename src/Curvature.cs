/*
 * Takes a block world laid out on a flat grid, or generates one, and bends it into a half-cylinder
 * around the x axis, then offers gravity and direction helpers for that curved surface. On Awake,
 * when generateRandom is set, GenerateRandomLevel spawns ground cubes under the first child and
 * moves the character, a device, breakable and diggable ground and three items into place. It
 * appends the loose objects to elements and every spawned one to createdObjects, and a failed
 * attempt is torn down and retried. InitGround then shifts every block under each child so the
 * smallest x and z become zero, snaps it to the grid and records the z extent in bounds.
 * ApplyCurvature divides by bounds, so it runs only after that: first on the blocks, then on the
 * elements, which are shifted by the same offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Curvature : MonoBehaviour
{
    /// <summary>
    /// Height of one block layer; AlignItem snaps y to multiples of it, and the generator stacks
    /// walls and mountains in these steps.
    /// </summary>
    [SerializeField] private float verticalSteps = 1.6f;
    /// <summary>
    /// Grid spacing on x and z; generated cubes sit at multiples of it, and neighbour tests look
    /// exactly one or two steps away.
    /// </summary>
    [SerializeField] private float horizontalSteps = 2.1f;
    /// <summary>
    /// How far a coordinate may sit from a grid line and still be pulled onto it; above half a step
    /// both snap branches could apply, and the first one wins.
    /// </summary>
    [SerializeField] private float snapping = 0.6f;
    /// <summary>
    /// Base radius of the bend: a block at height y ends up radius + y from the x axis.
    /// </summary>
    [SerializeField] private float radius = 20;

    [SerializeField] private bool generateRandom = false;
    /// <summary>
    /// Extra transforms bent with the ground; Awake shifts them by the ground's offset, snaps only
    /// x and z, and rotates them to the surface. Generation appends to this list.
    /// </summary>
    [SerializeField] private List<Transform> elements = new List<Transform>();
    /// <summary>
    /// Prefab set for each theme; index 0 is placed wherever no roll happens, and rolls only pick
    /// entries from index 1 upward.
    /// </summary>
    [SerializeField] private List<Transform> prefabs_1;
    [SerializeField] private List<Transform> prefabs_2;
    [SerializeField] private List<Transform> prefabs_3;
    [SerializeField] private List<Transform> prefabs_sugar;
    [SerializeField] private List<Transform> prefabs_ween;

    /// <summary>
    /// Used in theme 2 instead of index 0 for any cube with another cube directly on top of it.
    /// </summary>
    [SerializeField] private Transform prefab_2_unsnow;

    /// <summary>
    /// Every object spawned by one generation attempt, so a failed attempt can be destroyed before
    /// the next one.
    /// </summary>
    private List<Transform> createdObjects = new List<Transform>();

    /// <summary>
    /// Starting at the opposite infinities lets the first block visited set both bounds of each
    /// axis.
    /// </summary>
    private float minZ = Mathf.Infinity;
    private float maxZ = Mathf.NegativeInfinity;
    private float minX = Mathf.Infinity;
    private float maxX = Mathf.NegativeInfinity;

    /// <summary>
    /// Z extent of the shifted ground and the divisor in ApplyCurvature; it stays zero until
    /// InitGround has run.
    /// </summary>
    private float bounds;

    void Awake()
    {
        if (generateRandom)
        {
            // Count of inspector-set elements; anything past it was appended by a generation
            // attempt.
            int givenElements = elements.Count;
            bool generatedWorld = GenerateRandomLevel();

            // Regenerate again until a viable world is made
            while (!generatedWorld)
            {
                // Destroy only takes effect at the end of the frame, so the cubes are unparented
                // first; otherwise InitGround and the curvature pass, later in this same Awake,
                // would still find them under the first child.
                transform.GetChild(0).DetachChildren();
                foreach (Transform t in createdObjects)
                {
                    Destroy(t.gameObject);
                }
                createdObjects.Clear();
                // A failed attempt's rocks, dig spots and items leave the elements too, so none is
                // bent twice.
                elements.RemoveRange(givenElements, elements.Count - givenElements);

                // The objects named Items and Devices are moved off-map before the next try.
                HideObject(GameObject.Find("Items").transform);
                HideObject(GameObject.Find("Devices").transform);

                generatedWorld = GenerateRandomLevel();
            }
        }

        // Must come before both curvature passes, since it sets minX, minZ and bounds, which they
        // use.
        InitGround();

        //Apply Curvature for each faced element
        foreach (Transform t in transform){
            // Every block under every child is bent and turned; InitGround has already shifted and
            // snapped them.
            foreach (Transform c in t) ApplyCurvature(c, true);
        }
        
        //Apply for each other element
        foreach (Transform e in elements)
        {
            // Elements get the ground's offset so they stay over the blocks they were placed on; y
            // is not snapped, so an item floating 2 units above a block keeps that gap when bent.
            e.position -= new Vector3(minX, 0f, minZ);
            AlignItem(e, true);
            ApplyCurvature(e, true);
        }
    }

    void Update()
    {

    }

    private void InitGround()
    {
        //Get boundaries
        foreach(Transform f in transform){
            foreach(Transform t in f)
            {
                // Both bounds are checked for every block, so the first block visited can also be
                // the farthest.
                if(t.position.z < minZ)
                {
                    minZ = t.position.z;
                }
                if(t.position.z > maxZ)
                {
                    maxZ = t.position.z;
                }
                if (t.position.x < minX)
                {
                    minX = t.position.x;
                }
                if (t.position.x > maxX)
                {
                    maxX = t.position.x;
                }
            }
        }
        
        Debug.Log("Z shift: " + minZ + "; X shift: " + minX);

        //Shift all elements to start from x = 0, and align
        foreach(Transform f in transform){
            foreach(Transform t in f) 
            {
                // Example: with minX 4.2 and minZ -6.3, a block at (8.4, 0, 0) moves to (4.2, 0,
                // 6.3), so z then runs from 0 to bounds.
                t.position -= new Vector3(minX, 0, minZ);

                //Alignment
                AlignItem(t, false);

                // Exact comparison: a y below snapping is reduced by itself to exactly 0, and
                // generated ground cubes start at 0.
                if (t.position.y == 0)
                {
                    Misc.HideStones(t);
                    Misc.DisableGroundShadowCasting(t);
                }
            }
        }

        //Get width of world
        bounds = (maxZ - minZ);
        // The extent is taken from pre-shift values but is unchanged by the shift; a ground one
        // row deep gives 0.
        Debug.Log("Ground Depth = " + bounds);

        //Stack GroundBlocks statically
        foreach (Transform face in transform)
        {
            // Runs after every block is shifted and snapped, so these helpers see final grid
            // positions.
            Misc.SetStackedStatic(face, verticalSteps);
            Misc.OptimizeCollider(face, verticalSteps);
            Misc.DisableDuplicates(face);
        }


    }

    /// <summary>
    /// Snaps each axis onto its grid when the remainder lies within snapping of a grid line, else
    /// leaves it. With verticalSteps 1.6 and snapping 0.6: y 3.4 has remainder 0.2 and drops to
    /// 3.2; y 2.9 has remainder 1.3, above 1.0, and rises to 3.2; y 2.5 has remainder 0.9 and
    /// stays.
    /// </summary>
    void AlignItem(Transform cube, bool ignoreY)
    {
        if (!ignoreY)
        {
            float val = cube.position.y % verticalSteps;
            if (val < snapping)
            {
                cube.position -= new Vector3(0, val, 0);
            }
            else if (val > verticalSteps - snapping)
            {
                cube.position += new Vector3(0, verticalSteps - val, 0);
            }
        }

        // C# % keeps the dividend's sign, so a negative coordinate always takes the first branch
        // and lands on the grid line nearer zero: x -3.0 has remainder -0.9 and becomes -2.1. With
        // step 2.1, x 6.0 has remainder 1.8, above 1.5, and becomes 6.3.
        float x = cube.position.x % horizontalSteps;
        if (x < snapping)
        {
            cube.position -= new Vector3(x, 0, 0);
        }
        else if (x > horizontalSteps - snapping)
        {
            cube.position += new Vector3(horizontalSteps - x, 0, 0);
        }

        float z = cube.position.z % horizontalSteps;
        if (z < snapping)
        {
            cube.position -= new Vector3(0, 0, z);
        }
        else if (z > horizontalSteps - snapping)
        {
            cube.position += new Vector3(0, 0, horizontalSteps - z);
        }

    }

    void ApplyCurvature(Transform item, bool rotate)
    {

        // 0 at the near edge of the ground and 1 at the far edge, because InitGround made z start
        // at 0.
        float ratio = (item.position.z / bounds);

        // The ratio maps to an angle from pi down to 0, laying the z extent on a half circle in
        // the y-z plane. With radius 20 and a block at y 1.6: ratio 0 gives z -21.6, y 0; ratio
        // 0.5 gives z 0, y 21.6; ratio 1 gives z 21.6, y 0.
        float norm_z = Mathf.Cos((1f-ratio) * Mathf.PI);
        float norm_y = Mathf.Sin((1f-ratio) * Mathf.PI);

        // Height above the ground becomes extra distance from the axis, so layers stay stacked
        // outward; x is kept, which makes the world a half-cylinder.
        float goal_z = norm_z * (radius + item.position.y);
        float goal_y = norm_y * (radius + item.position.y);
        
        item.position = new Vector3(item.position.x, goal_y, goal_z);

        // The tilt runs from -90 degrees at ratio 0 through 0 at the top to 90 at ratio 1,
        // following the surface's slope there.
        if (rotate)
        {
            //Fix the rotation
            float angle = (ratio * 2 - 1) * 90;
            // The element keeps its own rotation under the tilt about the x axis.
            item.rotation = Quaternion.Euler(angle, 0, 0) * item.rotation;
        }
    }

    public Vector3 GetGravityVector(Vector3 point)
    {
        // Unit vector from the point toward the x axis, ignoring x: (5, 20, 0) gives (0, -1, 0)
        // and (0, 0, 20) gives (0, 0, -1). Unity's normalized gives a zero vector for a point on
        // the axis.
        return new Vector3(0, -point.y, -point.z).normalized;
    }

    public float GetMidDistance(Vector3 point)
    {
        // Distance from the x axis; for a bent block this equals radius plus its pre-bend height.
        return (new Vector3(0, point.y, point.z)).magnitude;
    }

    public float GetRadius()
    {
        return radius;
    }

    /*
     * Returns a vector point,vec which is a vector that is curved in the rounded planet
     * ONLY for the engine that goes in y
     */
    public Vector3 CurveYVec(Vector3 point, Vector3 vec)
    {
        // Only vec.y is used, laid along the gravity direction, and vec.z is dropped. At the top,
        // gVec is (0, -1, 0), so (1, 2, 3) becomes (1, -2, 0): positive y points toward the axis.
        Vector3 gVec = GetGravityVector(point);
        return new Vector3(vec.x, vec.y * gVec.y, vec.y * gVec.z);
    }

    /*
     * Returns a vector point,vec which is a vector that is curved in the rounded planet
     * ONLY for the engine that goes in z
     */
    public Vector3 CurveZVec(Vector3 point, Vector3 vec)
    {
        // vec.z is laid along the surface tangent toward growing pre-bend z, and vec.y is dropped.
        // For vec.z 3, the top (gVec (0, -1, 0)) gives (x, 0, 3), and (0, 0, 20) gives (x, -3, 0).
        Vector3 gVec = GetGravityVector(point);
        return new Vector3(vec.x, vec.z * gVec.z, -vec.z * gVec.y);
    }

	//________________ RANDOM CUBE GENERATION _____________
	//____________________________________________________
	private bool GenerateRandomLevel()
    {
		//Generate cube mesh
		List<List<Vector3>> worldCubes = new List<List<Vector3>>();
		// A 33 by 33 grid of ground cells at y 0; row i runs along x at z = i steps.
		int worldSize = 33;
		for(int i=0; i<worldSize; i++){
			worldCubes.Add(new List<Vector3>());
			for(int j=0; j<worldSize; j++){
				worldCubes[i].Add(new Vector3(horizontalSteps*j, 0, horizontalSteps*i));
			}
		}

		Debug.Log("GENERATED WORLD");
		
		//Generate the border
		for(int i=0; i<worldSize; i++){
			// Marker value; grid points are all non-negative, so only marked cells match it in the
			// filter below.
			Vector3 pointToRemove = new Vector3(-1f, -1f, -1f);

			// For each index, a coin flip removes that index from all four sides of the outermost
			// ring, and a second flip does the same for the next ring, cutting random notches into
			// the edge.
			if(RandomBoolean()){
				worldCubes[0][i] = pointToRemove;
				worldCubes[worldSize-1][i] = pointToRemove;
				worldCubes[i][0] = pointToRemove;
				worldCubes[i][worldSize-1] = pointToRemove;
			}

			if(RandomBoolean()){
				worldCubes[1][i] = pointToRemove;
				worldCubes[worldSize-2][i] = pointToRemove;
				worldCubes[i][1] = pointToRemove;
				worldCubes[i][worldSize-2] = pointToRemove;
			}
		}

		for(int i=0; i<worldSize; i++){
			// Marked cells are filtered row by row, so rows may end up with different lengths.
			worldCubes[i].RemoveAll(RemoveVectorPredicate);
		}

		Debug.Log("GENERATED FRAME");

		//Fill the border with cubes
		List<Vector3> worldCubesCollapsed = CollapseLists(worldCubes);
		// The count is taken before the loop, so wall cubes added inside it are not themselves
		// tested.
		int collapsedCubeSize = worldCubesCollapsed.Count;
		for(int i=0; i<collapsedCubeSize; i++){
			Vector3 currentCube = worldCubesCollapsed[i];
			// A cell missing any of its four side neighbours gets a cube one layer up, which walls
			// the rim and the notches; every cell left on the grid edge qualifies. Neighbours are
			// searched at the cell's own height, so wall cubes never count.
			if(MissesNeighbor(currentCube, worldCubesCollapsed)){
				worldCubesCollapsed.Add(currentCube + new Vector3(0f, verticalSteps, 0f));
			}
		}

		Debug.Log("GENERATED BORDER");

		//Generate mountains at random
		int mountainCount = UnityEngine.Random.Range(80,200);
		for(int i=0; i<mountainCount; i++){
			List<Vector3> mountain = new List<Vector3>();
			// Seeds one layer above any existing cube, whether ground, wall or an earlier
			// mountain.
			Vector3 seed = worldCubesCollapsed[UnityEngine.Random.Range(0, worldCubesCollapsed.Count)] + new Vector3(0, verticalSteps, 0);
			// The seed needs a height under five steps and no cube in the eight cells around it at
			// its height; a rejected seed adds nothing.
			if(seed.y < verticalSteps*5 && IsAccessible(seed, worldCubesCollapsed)){
				mountain.Add(seed);

				// Up to 24 cells within two steps may join, each needing a cube one layer below, a
				// coin flip and free surroundings. They are tested against the world only, not
				// against this mountain's own cells, so those may touch.
				List<Vector3> neighbors = GenerateNeighbors(seed, 2);
				foreach(Vector3 neighbor in neighbors){
					if(LeakyContains(worldCubesCollapsed, (neighbor - new Vector3(0, verticalSteps, 0))) && RandomBoolean() && IsAccessible(neighbor, worldCubesCollapsed)){
						mountain.Add(neighbor);
					}
				}
			}
			
			worldCubesCollapsed.AddRange(mountain);
		}

		Debug.Log("GENERATED MOUNTAINS");

		List<Transform> instantiatedCubes = new List<Transform>();

		//Decide which prefabs to use
		List<Vector3> specialSpots = new List<Vector3>();
		// 1 to 5; the number picks both the prefab set and the name given to the first child.
		int level = UnityEngine.Random.Range(1, 6);

		List<Transform> thisLevelPrefabs = new List<Transform>();
		if(level == 1){
			thisLevelPrefabs.AddRange(prefabs_1);
			transform.GetChild(0).name = "Level1";
		}
		else if(level == 2){
			thisLevelPrefabs.AddRange(prefabs_2);
			transform.GetChild(0).name = "Level2";
		}
		else if(level == 3){
			thisLevelPrefabs.AddRange(prefabs_3);
			transform.GetChild(0).name = "Level3";
		}
		else if(level == 4){
			thisLevelPrefabs.AddRange(prefabs_sugar);
			transform.GetChild(0).name = "LevelSugar";
		}
		else if(level == 5){
			thisLevelPrefabs.AddRange(prefabs_ween);
			transform.GetChild(0).name = "LevelHalloween";
		}

		//Instantiate GameObjects
		for(int i=0; i<worldCubesCollapsed.Count; i++){
			// Index 0 stays for covered cells and lost coin flips.
			int cubeRolled = 0;

			// Only cells with nothing directly above may roll, on a coin flip, a prefab from index
			// 1 upward.
			if(!LeakyContains(worldCubesCollapsed, (worldCubesCollapsed[i] + new Vector3(0, verticalSteps, 0))) && RandomBoolean()){
				cubeRolled = UnityEngine.Random.Range(1, thisLevelPrefabs.Count);

				// Where the space above is crowded or a neighbouring cell holds a blocker, rolls are
				// repeated until no blocker name; this loops forever if every entry from 1 on is a
				// blocker.
				if(!IsAccessible(worldCubesCollapsed[i] + new Vector3(0, verticalSteps, 0), worldCubesCollapsed)
					|| !IsAccessible(worldCubesCollapsed[i], specialSpots)){
					//Do not accept blocking cubes
					while(thisLevelPrefabs[cubeRolled].name.Contains("blocker")){
						Debug.Log("Rolled blocker");
						cubeRolled = UnityEngine.Random.Range(1, thisLevelPrefabs.Count);
					}
				}

				//Force blocking cubes, register to be used properly
				if(thisLevelPrefabs[cubeRolled].name.Contains("blocker")){
					Debug.Log("Rolled blocker");
					// specialSpots gathers blocker cells so that cells beside them later refuse
					// further blockers.
					specialSpots.Add(worldCubesCollapsed[i]);
				}
			}

			//Cactus snow and hill special case
			if(level == 2 && LeakyContains(worldCubesCollapsed, worldCubesCollapsed[i] + new Vector3(0, verticalSteps, 0))){
				// In theme 2 a cube with another directly on top uses prefab_2_unsnow instead of
				// index 0.
				GameObject spawned = GameObject.Instantiate(prefab_2_unsnow.gameObject, worldCubesCollapsed[i], Quaternion.identity);
                // Ground cubes go under the first child, where InitGround and the curvature pass
                // find them.
                spawned.transform.SetParent(transform.GetChild(0));
				instantiatedCubes.Add(spawned.transform);
			}
			else{
				GameObject spawned = GameObject.Instantiate(thisLevelPrefabs[cubeRolled].gameObject, worldCubesCollapsed[i], Quaternion.identity);
                spawned.transform.SetParent(transform.GetChild(0));
				instantiatedCubes.Add(spawned.transform);
			}
		}
		createdObjects.AddRange(instantiatedCubes);
		// Blocker cells are already in the list, so they now appear twice; containment tests are
		// unchanged, but random index picks land on them more often.
		worldCubesCollapsed.AddRange(specialSpots);

		Debug.Log("INSTANTIATED CUBES");

		//Find placement for player
		int playerPositionIndex = FindValidPosition(instantiatedCubes, worldCubesCollapsed);
		// -1 means no valid spot turned up within the tries; returning false makes Awake tear down
		// and retry.
		if(playerPositionIndex == -1){
			return false;
		}
		// Two units above the chosen ground cube.
		GameObject.Find("Character").transform.position = worldCubesCollapsed[playerPositionIndex] + new Vector3(0, 2, 0);

		//Place device
		int devicePositionIndex = FindValidPosition(instantiatedCubes, worldCubesCollapsed);
		if(devicePositionIndex == -1){
			return false;
		}

		// 0 to 2; the chosen device goes 1.4 above the spot, and the other two are sent off-map.
		int deviceLevel = UnityEngine.Random.Range(0,3);
		float deviceYPos = 1.4f;
		if(deviceLevel == 0){
			GameObject.Find("Level_1_Device").transform.position = worldCubesCollapsed[devicePositionIndex] + new Vector3(0, deviceYPos, 0);
			HideObject(GameObject.Find("Level_2_Device").transform);
			HideObject(GameObject.Find("Level_3_Device").transform);
		}
		else if(deviceLevel == 1){
			GameObject.Find("Level_2_Device").transform.position = worldCubesCollapsed[devicePositionIndex] + new Vector3(0, deviceYPos, 0);
			HideObject(GameObject.Find("Level_1_Device").transform);
			HideObject(GameObject.Find("Level_3_Device").transform);
		}
		else if(deviceLevel == 2){
			GameObject.Find("Level_3_Device").transform.position = worldCubesCollapsed[devicePositionIndex] + new Vector3(0, deviceYPos, 0);
			HideObject(GameObject.Find("Level_1_Device").transform);
			HideObject(GameObject.Find("Level_2_Device").transform);
		}

		Debug.Log("PLACED PLAYER");

		//Place cubes
		int positionCountForCubes = UnityEngine.Random.Range(10, 20);
		List<Vector3> cubeVictims = new List<Vector3>();
		for(int k=0; k<positionCountForCubes; k++){
			int currentIndex = UnityEngine.Random.Range(0, worldCubesCollapsed.Count);
			// fail stays true while a spot is found; it turns false only after 500 rerolls, which
			// aborts the attempt.
			int failsafe = 500;
			bool fail = true;
			// A victim must be a ground cube with nothing directly above, no blocker prop and no
			// earlier selection, and the cell above must sit between exactly one opposite pair of
			// raised cubes.
			while(!(worldCubesCollapsed[currentIndex].y == 0 && IsBlocking(worldCubesCollapsed[currentIndex] + new Vector3(0, verticalSteps, 0), worldCubesCollapsed)
				&& !LeakyContains(worldCubesCollapsed, worldCubesCollapsed[currentIndex] + new Vector3(0, verticalSteps, 0)) 
				&& !BlockingProp(worldCubesCollapsed[currentIndex], instantiatedCubes) 
				&& !LeakyContains(cubeVictims, worldCubesCollapsed[currentIndex]))){

				currentIndex = UnityEngine.Random.Range(0, worldCubesCollapsed.Count);
				failsafe--;
				if(failsafe <= 0){
					fail = false;
					break;
				}
			}

			if(!fail){
				Debug.Log("Finding suitable pos failed");
				return false;
			}
			
			cubeVictims.Add(worldCubesCollapsed[currentIndex]);
		}

		foreach(Vector3 pos in cubeVictims){
			//Replacing victims
			instantiatedCubes = RemoveCube(pos, instantiatedCubes);

			GameObject place_holder = null;
			if(level == 1){
				place_holder = GameObject.Instantiate(GameObject.Find("BreakableGroundRegular").gameObject, pos, Quaternion.identity);
			}
			else if(level == 2 || level == 5){
				place_holder = GameObject.Instantiate(GameObject.Find("BreakableGroundSnow").gameObject, pos, Quaternion.identity);
			}
			else if(level == 3){
				place_holder = GameObject.Instantiate(GameObject.Find("BreakableGroundDesert").gameObject, pos, Quaternion.identity);
			}
			else if(level == 4){
				place_holder = GameObject.Instantiate(GameObject.Find("BreakableGroundSugar").gameObject, pos, Quaternion.identity);
			}

			elements.Add(place_holder.transform);
			createdObjects.Add(place_holder.transform);
		}

		Debug.Log("PLACED ROCKS");

		//Place items
		int itemChoice = UnityEngine.Random.Range(0, 3);
        List<Transform> items = new List<Transform>();
		items.Add(GameObject.Find("Slot_1").transform.GetChild(itemChoice));
		items.Add(GameObject.Find("Slot_2").transform.GetChild(itemChoice));
		items.Add(GameObject.Find("Slot_3").transform.GetChild(itemChoice));

		// 1 or 2 items are buried, and the rest lie in the open.
		int hiddenItemCount = UnityEngine.Random.Range(1,3);
		List<Transform> dugSpots = new List<Transform>();
		for(int j=0; j<hiddenItemCount; j++){
			// Each buried item gets a diggable copy of the theme's block at a spot from
			// FindValidPosition.
			int currentIndex = FindValidPosition(instantiatedCubes, worldCubesCollapsed);
			if(currentIndex == -1){
				return false;
			}

			if(level == 1){
				GameObject res = GameObject.Instantiate(GameObject.Find("DiggableGroundRegular").gameObject, worldCubesCollapsed[currentIndex], Quaternion.identity);
				dugSpots.Add(res.transform);
				createdObjects.Add(res.transform);
			}

			else if(level == 2 || level == 5){
				GameObject res = GameObject.Instantiate(GameObject.Find("DiggableGroundSnow").gameObject, worldCubesCollapsed[currentIndex], Quaternion.identity);
				dugSpots.Add(res.transform);
				createdObjects.Add(res.transform);
			}

			else if(level == 3){
				GameObject res = GameObject.Instantiate(GameObject.Find("DiggableGroundDesert").gameObject, worldCubesCollapsed[currentIndex], Quaternion.identity);
				dugSpots.Add(res.transform);
				createdObjects.Add(res.transform);
			}

			else if(level == 4){
				GameObject res = GameObject.Instantiate(GameObject.Find("DiggableGroundSugar").gameObject, worldCubesCollapsed[currentIndex], Quaternion.identity);
				dugSpots.Add(res.transform);
				createdObjects.Add(res.transform);
			}
		}

		for(int j=0; j<hiddenItemCount; j++){
			// Cubes under the dig spots are destroyed only after all spots are picked; each item
			// is parked 2.5 above its spot and handed to the pile as the object it reveals.
			instantiatedCubes = RemoveCube(dugSpots[j].transform.position, instantiatedCubes);
			dugSpots[j].transform.Find("DiggablePile").GetComponent<Diggable>().SetRevealObject(items[j].transform.Find("Wrapper"));
			items[j].transform.position = dugSpots[j].transform.position + new Vector3(0f, 2.5f, 0f);
			// Both join elements, so Awake shifts and bends them with the ground.
			elements.Add(dugSpots[j]);
			elements.Add(items[j]);
		}

		Debug.Log("PLACED HIDDEN ITEMS");

		// 3 items in total, so 1 or 2 remain.
		int itemCountLeft = 3 - hiddenItemCount;
		List<Vector3> itemSpots = new List<Vector3>();
		for(int j=0; j<itemCountLeft; j++){
			int currentIndex = FindValidPosition(instantiatedCubes, worldCubesCollapsed);
			if(currentIndex == -1){
				return false;
			}
			itemSpots.Add(worldCubesCollapsed[currentIndex]);
		}
		for(int j=0; j<itemCountLeft; j++){
			// Open items rest 2 above their spots, half a unit lower than buried ones.
			items[hiddenItemCount+j].transform.position = itemSpots[j] + new Vector3(0f, 2f, 0f);
			elements.Add(items[hiddenItemCount+j]);
		}

		Debug.Log("PLACED REMAINING ITEMS");

		return true;
	}

    private void HideObject(Transform hide)
    {
        // Moves the object, children included, to (500, 0, 500), well outside the generated grid.
        hide.position = new Vector3(500, 0, 500);
    }

	private int FindValidPosition(List<Transform> cubesTransform, List<Vector3> cubesPositions){
		// Picks random indices until one is a ground cube (y exactly 0) with nothing directly
		// above, no cube in the eight cells around the space above, and no blocker prop on it. The
		// first pick and up to 40 rerolls are made; the last reroll is not tested, and running out
		// returns -1.
		int currentIndex = UnityEngine.Random.Range(0, cubesPositions.Count);
		int failsafe = 40;
		bool fail = true;
		while(!(cubesPositions[currentIndex].y == 0 && IsAccessible(cubesPositions[currentIndex] + new Vector3(0, verticalSteps, 0), cubesPositions) 
		&& !LeakyContains(cubesPositions, cubesPositions[currentIndex] + new Vector3(0, verticalSteps, 0)) 
		&& !BlockingProp(cubesPositions[currentIndex], cubesTransform))){
			currentIndex = UnityEngine.Random.Range(0, cubesPositions.Count);
			failsafe--;
			if(failsafe <= 0){
				fail = false;
				break;
			}
		}

		if(!fail){
			Debug.Log("Finding suitable pos failed");
			return -1;
		}

		return currentIndex;
	}

	//Blockers special case
	private bool BlockingProp(Vector3 pos, List<Transform> cubes){
		// True only when the first spawned cube within 0.2 of pos on every axis has "blocker" in
		// its name; Unity clone names keep the prefab name, so clones still match. Without a
		// match, index ends past the list, but the && stops before blockerList is read.
		List<Vector3> cubePositions = new List<Vector3>();
		List<bool> blockerList = new List<bool>();
		foreach(Transform t in cubes) {
			cubePositions.Add(t.position);
			if(t.name.Contains("blocker")){
				blockerList.Add(true);
			} 
			else{
				blockerList.Add(false);
			}
		}

		bool contained = false;
		float bounds = 0.2f;
		int index = 0;
		foreach(Vector3 cPos in cubePositions){
			if((cPos.x-bounds <= pos.x && cPos.x+bounds >= pos.x) 
			&& (cPos.y-bounds <= pos.y && cPos.y+bounds >= pos.y)
			&& (cPos.z-bounds <= pos.z && cPos.z+bounds >= pos.z)){
				contained = true;
				break;
			}
			index++;
		}

		//if at the right position
		if(contained && blockerList[index]) return true;
		return false;
	}

	private List<Transform> RemoveCube(Vector3 pos, List<Transform> cubes){
		// Destroys the first cube within 0.2 of pos on every axis and drops it from the list; the
		// list is changed in place and returned, and nothing happens without a match.
		List<Vector3> cubePositions = new List<Vector3>();
		foreach(Transform t in cubes) cubePositions.Add(t.position);

		bool contained = false;
		float bounds = 0.2f;
		int index = 0;
		foreach(Vector3 cPos in cubePositions){
			if((cPos.x-bounds <= pos.x && cPos.x+bounds >= pos.x) 
			&& (cPos.y-bounds <= pos.y && cPos.y+bounds >= pos.y)
			&& (cPos.z-bounds <= pos.z && cPos.z+bounds >= pos.z)){
				contained = true;
				break;
			}
			index++;
		}

		if(contained){
			// Destroy waits until the end of the frame, so unparenting keeps the doomed cube out
			// of InitGround and the curvature pass in this Awake.
			cubes[index].transform.SetParent(null);
			Destroy(cubes[index].gameObject);
			cubes.RemoveAt(index);
		}

		return cubes;
	}

	private List<Vector3> GenerateNeighbors(Vector3 pos, int radius ){
		// Returns the (2r+1) squared minus 1 cells of the square around pos at its own height: 8
		// for radius 1, 24 for radius 2. The parameter hides the radius field here.
		List<Vector3> results = new List<Vector3>();
		for(float i=-radius; i<=radius; i++){
			for(float j=-radius; j<=radius; j++){
				if(j==0 && i==0){
					continue;
				}
				else{
					results.Add(pos + new Vector3(j*horizontalSteps, 0f, i*horizontalSteps));
				}
			}
		}

		return results;
	}

	private bool IsAccessible(Vector3 cube, List<Vector3> worldCubes){
		// True when none of the eight surrounding cells at the same height holds a cube; the cell
		// itself is not checked.
		foreach(Vector3 neighbor in GenerateNeighbors(cube, 1)){
			if(LeakyContains(worldCubes, neighbor)){
				return false;
			}
		}

		return true;
	}

	//Detects a cube between two cubes
	private bool IsBlocking(Vector3 cube, List<Vector3> worldCubes){
		// True when the cell sits between exactly one opposite pair: both z neighbours present and
		// both x neighbours absent, or the reverse. All four present, or one from each pair, gives
		// false.
		Vector3 up = cube + new Vector3(0, 0, horizontalSteps);
		Vector3 down = cube + new Vector3(0, 0, -horizontalSteps);

		Vector3 left = cube + new Vector3(horizontalSteps, 0, 0);
		Vector3 right = cube + new Vector3(-horizontalSteps, 0, 0);

		if( LeakyContains(worldCubes, up) && LeakyContains(worldCubes, down) && !LeakyContains(worldCubes, left) && !LeakyContains(worldCubes, right)){
			return true;
		}
		else if(!LeakyContains(worldCubes, up) && !LeakyContains(worldCubes, down) && LeakyContains(worldCubes, left) && LeakyContains(worldCubes, right)){
			return true;
		}

		return false;
	}

	private bool MissesNeighbor(Vector3 cube, List<Vector3> worldCubes){
		// True if any of the four side cells at the same height is empty.
		Vector3 up = cube + new Vector3(0, 0, horizontalSteps);
		Vector3 down = cube + new Vector3(0, 0, -horizontalSteps);

		Vector3 left = cube + new Vector3(horizontalSteps, 0, 0);
		Vector3 right = cube + new Vector3(-horizontalSteps, 0, 0);
		
		if(!LeakyContains(worldCubes, up) || !LeakyContains(worldCubes, down) || !LeakyContains(worldCubes, left) || !LeakyContains(worldCubes, right)){
			return true;
		}

		return false;
	}

	private bool LeakyContains(List<Vector3> list, Vector3 item){
		// Matches within 0.2 on each axis, bounds included, which absorbs float drift from sums
		// such as 1.6 * 3; with the default steps a probe can match at most one grid cell.
		// Example: (2.1, 0, 0) matches (2.25, 0, 0.1) but not (2.4, 0, 0). Each call scans the
		// whole list.
		float bounds = 0.2f;
		foreach(Vector3 c in list){
			if((c.x-bounds <= item.x && c.x+bounds >= item.x) 
			&& (c.y-bounds <= item.y && c.y+bounds >= item.y)
			&& (c.z-bounds <= item.z && c.z+bounds >= item.z)){
				return true;
			}
		}

		return false;
	}

	private List<Vector3> CollapseLists(List<List<Vector3>> worldCubes){
		// Flattens row by row, so the cells follow the z rows in order.
		List<Vector3> partition = new List<Vector3>();

		for(int i=0; i<worldCubes.Count; i++){
			for(int j=0; j<worldCubes[i].Count; j++){
				partition.Add(worldCubes[i][j]);
			}
		}

		return partition;
	}

	static bool RemoveVectorPredicate(Vector3 v)
	{
		// Unity's Vector3 == allows a tiny tolerance, far below the spacing of grid points, so
		// only marked cells match.
		Vector3 cmpVector = new Vector3(-1f, -1f, -1f);
		return (v == cmpVector);
	}

	private bool RandomBoolean(){
		// Float Range includes both ends; values of 0.5 and up count as true, giving about even
		// odds.
		if(UnityEngine.Random.Range(0f, 1f) >= 0.5)
			return true;
		else 
			return false;
	}
}
