/*
 * Runs a sliding-block puzzle on a 3 by 3 grid of unit steps in local coordinates. The empty slot
 * is tracked only as a position copied at Start from the object tagged SlidingCube, and the pieces
 * are all objects tagged PuzzleCube. While active, each arrow or WASD press slides one adjacent
 * piece into the slot, and the slot takes that piece's old place. WonGame then checks whether
 * eight named children sit at their solved cells.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlideCube : MonoBehaviour
{
    private Vector3 slideCubePosition;
    private Vector3[] cubePositions;
    private GameObject[] puzzleCubes;

    private Vector3 position;
    
    private Texture2D image;
    private Vector2 pictureScene;

    private GameObject bottomLeft;
    private GameObject bottomCenter;
    private GameObject bottomRight;
    private GameObject centerLeft;
    private GameObject center;
    private GameObject centerRight;
    private GameObject topLeft;
    private GameObject topCenter;
    private GameObject topRight;

    private bool isFinished = false;
    /// <summary>
    /// Limits each key press to one move; FinishRound sets it back to true after each direction's
    /// scan.
    /// </summary>
    private bool neighbor = true;
    private bool isActive = false;

    
    // Start is called before the first frame update
    void Start()
    {
        bottomLeft = transform.Find("BottomLeft").gameObject;
        bottomCenter = transform.Find("BottomCenter").gameObject;
        centerLeft = transform.Find("CenterLeft").gameObject;
        center = transform.Find("Center").gameObject;
        centerRight = transform.Find("CenterRight").gameObject;
        topLeft = transform.Find("TopLeft").gameObject;
        topCenter = transform.Find("TopCenter").gameObject;
        topRight = transform.Find("TopRight").gameObject;
        
        // Only a copy of the position is kept, so the SlidingCube object itself never moves.
        // Pieces and slot are compared in local coordinates, so they need the same parent frame.
        slideCubePosition = GameObject.FindGameObjectWithTag("SlidingCube").transform.localPosition;

        AddCubeToArray();
    }

    void AddCubeToArray()
    {
        puzzleCubes = GameObject.FindGameObjectsWithTag("PuzzleCube");
    }

    void FinishRound()
    {
        neighbor = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive)
        {
            // Down
            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
            {
                for (int i = 0; i < puzzleCubes.Length; i++)
                {
                    // Down moves the piece directly above the slot. With the slot at (2, 0) and a
                    // piece at (2, 1), the piece goes to (2, 0) and the slot to (2, 1). Without
                    // the neighbor check, a piece at (2, 2) would then match later in the same
                    // scan.
                    if (neighbor && (puzzleCubes[i].transform.localPosition.y - slideCubePosition.y == 1) && (slideCubePosition.x == puzzleCubes[i].transform.localPosition.x))
                    {
                        position = puzzleCubes[i].transform.localPosition;
                        puzzleCubes[i].transform.localPosition = slideCubePosition;
                        slideCubePosition = position;
                        neighbor = false;
                    }
                }
                FinishRound();
            }
            // Up
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
            {
                for (int i = 0; i < puzzleCubes.Length; i++)
                {
                    // Up takes the piece one step below the slot, the mirror of Down.
                    if (neighbor && ((slideCubePosition.y - puzzleCubes[i].transform.localPosition.y) == 1) && (slideCubePosition.x == puzzleCubes[i].transform.localPosition.x))
                    {
                        position = puzzleCubes[i].transform.localPosition;
                        puzzleCubes[i].transform.localPosition = slideCubePosition;
                        slideCubePosition = position;
                        neighbor = false;
                    }
                }
                FinishRound();
            }
            // Left
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                for (int i = 0; i < puzzleCubes.Length; i++)
                {
                    // Left takes the piece one step to the right of the slot.
                    if (neighbor && (puzzleCubes[i].transform.localPosition.x - slideCubePosition.x == 1) && (slideCubePosition.y == puzzleCubes[i].transform.localPosition.y))
                    {
                        position = puzzleCubes[i].transform.localPosition;
                        puzzleCubes[i].transform.localPosition = slideCubePosition;
                        slideCubePosition = position;
                        neighbor = false;
                    }
                }
                FinishRound();
            }
            // Right
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
            {
                for (int i = 0; i < puzzleCubes.Length; i++)
                {
                    // Right takes the piece one step to the left of the slot.
                    if (neighbor && ((slideCubePosition.x - puzzleCubes[i].transform.localPosition.x) == 1) && (slideCubePosition.y == puzzleCubes[i].transform.localPosition.y))
                    {
                        position = puzzleCubes[i].transform.localPosition;
                        puzzleCubes[i].transform.localPosition = slideCubePosition;
                        slideCubePosition = position;
                        neighbor = false;
                    }
                }
                FinishRound();
            }
            // Each direction is tested on its own, so two keys pressed in one frame can make two
            // moves. The win check runs every active frame, whether or not anything moved.
            WonGame();
        }
    }
    void WonGame()
    {
        // Solved means the named pieces fill x 0 to 2 and y 0 to 2, with the bottom-right cell not
        // checked. Exact comparison holds because moves only swap positions that already exist.
        if (bottomLeft.transform.localPosition.x == 0 && bottomLeft.transform.localPosition.y == 0 && 
            bottomCenter.transform.localPosition.x == 1 && bottomCenter.transform.localPosition.y == 0 && 
            centerLeft.transform.localPosition.x == 0 && centerLeft.transform.localPosition.y == 1 && 
            center.transform.localPosition.x == 1 && center.transform.localPosition.y == 1 && 
            centerRight.transform.localPosition.x == 2 && centerRight.transform.localPosition.y == 1 && 
            topLeft.transform.localPosition.x == 0 && topLeft.transform.localPosition.y == 2 && 
            topCenter.transform.localPosition.x == 1 && topCenter.transform.localPosition.y == 2 && 
            topRight.transform.localPosition.x == 2 && topRight.transform.localPosition.y == 2)
        {
            // Nothing clears this flag, so once solved the puzzle stays finished, even across
            // ToggleActive.
            isFinished = true;
        }
    }

    public void ToggleActive()
    {
        isActive = !isActive;
        Debug.Log(isActive);
    }

    public bool IsFinished()
    {
        return isFinished;
    }
}
