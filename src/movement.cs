/*
 * Drives one falling piece whose child Transforms are its blocks, using the gameManager found at
 * Start and its shared grid. While the game is neither paused nor over, Update applies moves, a
 * hard drop, rotation and a timed fall. Each change is made to the transform, checked with
 * validatePosition and undone if invalid; accepted changes go to the grid through updateGrid. When
 * a timed fall is blocked, the piece locks, lines are erased, the component disables itself, and
 * the next piece spawns unless the round ended.
 */
using UnityEngine;

public class movement : MonoBehaviour
{
    public bool shouldRotate = false;
    public bool rotate360 = false;

    private bool fell;
    private gameManager gameManager;
    private float fall = 0f;
    private float interval;

    void Start()
    {
        gameManager = FindObjectOfType<gameManager>();
        fall = 0f;
        // Cached once, so a level-up during this piece's fall speeds up only later pieces.
        interval = gameManager.getInterval();

        // Tests one row below the spawn point. If any block there is outside the grid or taken,
        // the round is lost and this piece is destroyed; otherwise the piece moves back up.
        transform.position += new Vector3(0.0f, -1.0f, 0.0f);

        if (validatePosition() == false)
        {
            this.enabled = false;
            gameManager.gameOver();
            Destroy(this.gameObject);
        }
        else
        {
            transform.position += new Vector3(0.0f, 1.0f, 0.0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!gameManager.isPaused && !gameManager.isGameOver) {

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                transform.position += new Vector3(1.0f, 0.0f, 0.0f);

                if (validatePosition() == false)
                {
                    transform.position += new Vector3(-1.0f, 0.0f, 0.0f);
                }
                else
                {
                    gameManager.updateGrid(this);
                }
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                transform.position += new Vector3(-1.0f, 0.0f, 0.0f);

                if (validatePosition() == false)
                {
                    transform.position += new Vector3(1.0f, 0.0f, 0.0f);
                }
                else
                {
                    gameManager.updateGrid(this);
                }
            }

            // The hard drop steps down until blocked, updating the grid at each step. fell blocks
            // a second drop until a timed fall succeeds, and resetting fall grants a full interval
            // before the piece locks, during which it can still slide sideways.
            if (Input.GetKeyDown(KeyCode.DownArrow) && fell == false)
            {
                bool shouldContinue = true;
                while (validatePosition() & shouldContinue)
                {
                    transform.position += new Vector3(0, -1, 0);

                    if (validatePosition() == false)
                    {
                        transform.position += new Vector3(0, 1, 0);
                        shouldContinue = false;
                    }
                    else
                    {
                        gameManager.updateGrid(this);
                    }
                }
                fell = true;
                fall = Time.time;
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                rotation();
            }

            if (Time.time - fall >= interval)
            {
                transform.position += new Vector3(0, -1, 0);

                // A blocked timed step leaves the piece in its last valid place, whose cells are
                // already in the grid from the previous updateGrid. The component is disabled
                // before checkGameOver and nextPiece, so this piece stops reacting once the next
                // one spawns.
                if (validatePosition() == false)
                {
                    transform.position += new Vector3(0, 1, 0);

                    //Check Lines
                    gameManager.eraseLines();

                    this.enabled = false;
                    
                    
                    if(!gameManager.checkGameOver()) {
                        gameManager.nextPiece();
                    }
                }
                else
                {
                    gameManager.updateGrid(this);
                    fell = false;
                }

                fall = Time.time;
            }
        }
    }

    private void rotation()
    {
        if (shouldRotate)
        {
            if (rotate360)
            {
                rotate(true);
            }
            else
            {
                // transform.rotation.z is the quaternion's z component, not an angle. Upright it
                // is 0, so rotate(true) turns -90 degrees, giving about -0.707, and the next press
                // turns +90 back; such a piece alternates between two orientations.
                if (transform.rotation.z < 0.0f)
                {
                    rotate(false);
                }
                else
                {
                    rotate(true);
                }
            }
        }
    }

    private void rotate(bool reverse)
    {
        int rotationDegree = 90;
        int reversedRotationDegree = -90;
        if (reverse)
        {
            rotationDegree = -90;
            reversedRotationDegree = 90;
        }
        transform.Rotate(0.0f, 0.0f, rotationDegree);

        if (validatePosition() == false)
        {
            transform.Rotate(0.0f, 0.0f, reversedRotationDegree);
        }
        else
        {
            // Each block turns back by the opposite angle, so its sprite keeps its world
            // orientation while its position swings around the piece's pivot.
            foreach (Transform children in transform)
            {
                children.Rotate(0.0f, 0.0f, reversedRotationDegree);
            }
            gameManager.updateGrid(this);
        }
    }

    /// <summary>
    /// Grid cells holding this piece's own blocks are ignored, since the grid still lists the
    /// piece's previous position during a move; rows above the top read as empty.
    /// </summary>
    private bool validatePosition()
    {
        foreach (Transform children in transform)
        {
            Vector2 pos = gameManager.roundPos(children.position);

            if (gameManager.insideGrid(pos) == false)
            {
                return false;
            }
            if (gameManager.positionTransformGrid(pos) != null && gameManager.positionTransformGrid(pos).parent != transform)
            {
                return false;
            }
        }
        return true;
    }
}
