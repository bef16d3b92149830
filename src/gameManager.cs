/*
 * Runs one round of a falling-block game on a static 10-by-21 grid of Transforms, where each cell
 * holds the block occupying it or null. Pieces pass through one preview slot, forecast: nextPiece
 * moves it to the spawn point and enables its movement component, then createPiece makes the next
 * preview. The falling piece calls back into updateGrid, eraseLines, checkGameOver and nextPiece,
 * while Update redraws labels, raises the level, reads keys and runs the clock.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class gameManager : MonoBehaviour
{
    /// <summary>
    /// Row height-1 (20) is the spawn row; checkGameOver treats any block left there after a
    /// landing as a loss.
    /// </summary>
    static public int width = 10;
    static public int height = 21;

    private int totalLines;
    private int totalPieces;
    private float elapsedTime;
    private float initialTime;

    public Transform[] pieces;
    public GameObject ironBlock;
    public Transform explosiveBlock;

    static public Transform[,] grid = new Transform[width, height];

    public int score;
    private Transform forecast;
    public Text scoreText;
    public Text levelText;
    public Text linesText;
    public Text goalText;
    private string goalString;

    public bool isGameOver = false;
    public bool isPaused = false;

    public int level = 1;
    private float interval = 1f;
    private System.Collections.ArrayList listOfCreatedPieces = new System.Collections.ArrayList();

    public Canvas lostOverlay;
    public Canvas winOverlay;
    public Canvas pauseOverlay;

    appManager.GlobalInfo.GameMode gameMode;
    int goal;
    int timeLimit;
    int quantityOfPieces;


    /// <summary>
    /// The two starting pieces are created before useNewBlocks is set to true below, so they carry
    /// an iron block only if the flag was already true from an earlier load of this scene.
    /// </summary>
    void Start()
    {
        createPiece();
        nextPiece();
        lostOverlay.enabled = false;
        winOverlay.enabled = false;
        pauseOverlay.enabled = false;
        gameMode = appManager.GlobalInfo.getGameMode();
        goal = appManager.GlobalInfo.getGoal();
        timeLimit = appManager.GlobalInfo.getTimeLimit();
        quantityOfPieces = appManager.GlobalInfo.getPiecesQuantity();
        Debug.Log("gameMode: " + gameMode);
        Debug.Log("goal: " + goal);
        initialTime = Time.deltaTime;

        appManager.GlobalInfo.setUseNewBlocks(true);
    }

    void Update()
    {
        scoreText.text = "Score: " + score.ToString();
        levelText.text = "Level: " + level.ToString();
        linesText.text = "Lines: " + totalLines.ToString();

        switch (gameMode)
        {
            case appManager.GlobalInfo.GameMode.arcade:
                goalText.text = "ARCADE MODE";
                break;
            case appManager.GlobalInfo.GameMode.score:
                goalText.text = "Needed score: " + Mathf.Max(goal-score, 0);
                break;
            case appManager.GlobalInfo.GameMode.survival:
                goalText.text = "Remaining pieces: " + (quantityOfPieces - totalPieces);
                break;
            case appManager.GlobalInfo.GameMode.timeAttack:
                goalText.text = "Remaining time: " + (timeLimit - (int)elapsedTime);
                break;
        }

        // At most one level is gained per frame. Level L is left once totalLines exceeds L
        // squared, so the 2nd line gives level 2 and the 5th gives level 3. Each step shortens the
        // fall interval by 0.05 s, which movement reads only when a piece starts.
        if (totalLines > level*level)
        {
            level++;
            interval -= .05f;
        }

        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            level++;
        }

        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            level--;
        }

        if (Input.GetKeyDown(KeyCode.KeypadMultiply))
        {
            score += 1000;
        }

        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            score += 10000;
        }

        if (Input.GetKeyDown(KeyCode.KeypadDivide))
        {
            score -= 1000;
        }

        if (Input.GetKeyDown(KeyCode.F2))
        {
            restart();
        }

        if (Input.GetKeyDown(KeyCode.R)) {
            if (isGameOver || isPaused) {
                restart();
            }
        }

        if (Input.GetKeyDown(KeyCode.M)) {
            if (isGameOver || isPaused) {
                backToMenu();
            }
        }
        if (Input.GetKeyDown(KeyCode.P) && !isGameOver) {
            pause();
        }

        if (!isPaused && !isGameOver) {
            elapsedTime += Time.deltaTime;
        }

        // A timeLimit of 0 turns this check off. With a limit of 60, the round is lost in the
        // first frame where unpaused play reaches 60 seconds.
        if (timeLimit > 0 && elapsedTime >= timeLimit) {
            gameOver(false);
        }
    }

    /// <summary>
    /// totalPieces counts spawned pieces, including the one from Start. In survival with 50 pieces,
    /// the win check after the 50th piece lands sees 50 &gt;= 50.
    /// </summary>
    public void nextPiece()
    {
        if (!isGameOver) {
            spawnPiece();
            createPiece();
        }
        totalPieces++;
    }

    public void createPiece()
    {
        // Random.Range with int bounds excludes the maximum, so an index from 0 to 6 is picked and
        // pieces needs seven entries. The point (12, 14) lies right of the 10-wide grid and serves
        // as the preview position.
        forecast = Instantiate(pieces[UnityEngine.Random.Range(0, 7)], new Vector3(12.0f, 14.0f, 0), Quaternion.identity);
        // When enabled, about half the pieces get an iron block parented under one of their first
        // four children, so each piece needs at least four children.
        if (appManager.GlobalInfo.getUseNewBlocks() && UnityEngine.Random.value > 0.5f) {
            int indexToPlace = UnityEngine.Random.Range(0, 4);
            Transform placingParent = forecast.gameObject.GetComponent<movement>().transform.GetChild(indexToPlace); 
            GameObject blockToPlace = Instantiate(ironBlock);
            blockToPlace.transform.position = placingParent.position;
            blockToPlace.transform.SetParent(placingParent);
        }
        listOfCreatedPieces.Add(forecast);
        // Disabled right away so the preview neither falls nor reads input. Unity defers
        // movement.Start until spawnPiece enables it, so the spawn check there runs at the spawn
        // point.
        forecast.gameObject.GetComponent<movement>().enabled = false;
    }

    public void spawnPiece()
    {
        forecast.position = new Vector3(5.0f, 20.0f, 0);
        forecast.gameObject.GetComponent<movement>().enabled = true;
    }

    /// <summary>
    /// Only the sides and bottom are bounded; a block above the top row counts as inside, and
    /// positionTransformGrid reads those rows as empty.
    /// </summary>
    public bool insideGrid(Vector2 pos)
    {
        return ((int)pos.x >= 0 && (int)pos.x < width && (int)pos.y >= 0);
    }

    public Vector2 roundPos(Vector2 pos)
    {
        return new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y));
    }

    /// <summary>
    /// Clears every cell still pointing at this piece's children, then writes their current rounded
    /// positions, skipping rows at or above height. Both steps are needed so that a moved piece
    /// leaves no stale cells.
    /// </summary>
    public void updateGrid(movement piece)
    {
        for (int y=0; y<height;y++)
        {
            for(int x=0; x<width; x++)
            {
                if(grid[x,y] != null)
                {
                    if (grid[x,y].parent == piece.transform)
                    {
                        grid[x, y] = null;
                    }
                }   
            }
        }
    
        foreach (Transform children in piece.transform)
        {
            Vector2 pos = roundPos(children.position);
            if (pos.y < height)
            {
                grid[(int)pos.x, (int)pos.y] = children;
            }
        }
    }

    public Transform positionTransformGrid(Vector2 pos)
    {
        if(pos.y > height - 1)
        {
            return null;
        }
        else
        {
            return grid[(int)pos.x, (int)pos.y];
        }
    }

    public bool checkLine(int y)
    {
        for(int x=0;x<width; x++)
        {
            if (grid[x, y] == null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A cell whose block holds nested children, such as an iron block, only loses those children
    /// and stays filled; other cells are destroyed and emptied. For example, a full row with one
    /// iron-capped cell keeps that cell, so after the shift the row is not full again.
    /// </summary>
    public void eraseLine(int y)
    {
        for(int x=0; x<width; x++)
        {
            if (grid[x, y].childCount > 0)
            {
                foreach (Transform nestedChildren in grid[x, y])
                {
                    Destroy(nestedChildren.gameObject);
                }
            }
            else
            {
                Destroy(grid[x, y].gameObject);
                grid[x, y] = null;
            }
        }
    }

    /// <summary>
    /// y-- re-examines the same row after the rows above move down, so stacked full rows are each
    /// counted. Score grows with the square of the rows cleared at once: 1 gives 100, 2 give 400, 4
    /// give 1600.
    /// </summary>
    public void eraseLines()
    {
        int erasedLines = 0;
        for(int y=0; y<height; y++)
        {
            if (checkLine(y))
            {
                eraseLine(y);
                moveBoardDown(y + 1);
                y--;
                erasedLines++;
            }
        }
        cleanEmptyObjects();
        score += 100 * erasedLines * erasedLines;
        totalLines += erasedLines;
    }

    /// <summary>
    /// i-- compensates for RemoveAt shifting later entries down. Destroy takes effect at the end of
    /// the frame, so parents emptied in the same frame still count their children here and are
    /// removed on a later call.
    /// </summary>
    public void cleanEmptyObjects()
    {
        for(int i=0; i<listOfCreatedPieces.Count; i++)
        {
            if(((Transform)listOfCreatedPieces[i]).childCount == 0)
            {
                Destroy(((Transform)listOfCreatedPieces[i]).gameObject);
                listOfCreatedPieces.RemoveAt(i);
                i--;
            }
        }
    }

    public void cleanGameBoard()
    {
        for (int i = 0; i < listOfCreatedPieces.Count; i++)
        {
            Transform obj = (Transform)listOfCreatedPieces[i];
            if(obj != null)
            {
                Destroy(obj.gameObject);
            }
        }

        listOfCreatedPieces.Clear();
        Destroy(forecast.gameObject);
    }

    public void cleanGrid()
    {
        for(int x=0; x<width; x++)
        {
            for(int y=0; y<height; y++)
            {
                grid[x, y] = null;
            }
        }
    }

    /// <summary>
    /// A block moves down only into an empty cell, and both its grid entry and its world position
    /// move, keeping the two in step.
    /// </summary>
    public void moveLineDown(int y)
    {
        for(int x=0; x<width; x++)
        {
            if(grid[x, y] != null && grid[x, y - 1] == null)
            {
                grid[x, y - 1] = grid[x, y];
                grid[x, y] = null;
                grid[x, y - 1].position += new Vector3(0.0f, -1.0f, 0.0f);
            }
        }
    }

    public void moveBoardDown(int y)
    {
        for(int i=y; i<height; i++)
        {
            moveLineDown(i);
        }
    }

    /// <summary>
    /// The goal check comes first, so a landing that meets the goal is a win even if it also filled
    /// the top row. A true result tells movement not to spawn another piece.
    /// </summary>
    public bool checkGameOver()
    {
        if (checkForGoal()) {
            return true;
        }
        
        for(int x=0;x<width; x++)
        {
            if(grid[x, height-1] != null)
            {
                gameOver(false);
                return true;
            }
        }
        return false;
    }

    public float getInterval()
    {
        return interval;
    }

    public void gameOver(bool win)
    {
        isGameOver = true;
        if (win)
        {
            winOverlay.enabled = true;
        }
        else
        {
            lostOverlay.enabled = true;
        }
    }

    public void gameOver() {
        gameOver(false);
    }

    /// <summary>
    /// resetScore sets totalPieces to 0 before nextPiece raises it to 1, matching a fresh scene;
    /// the mode, goal and limits read in Start are kept.
    /// </summary>
    public void restart()
    {
        cleanGameBoard();
        cleanGrid();
        resetCanvas();
        resetScore();
        isGameOver = false;
        isPaused = false;
        createPiece();
        nextPiece();
    }

    public void backToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void resetCanvas()
    {
        lostOverlay.enabled = false;
        winOverlay.enabled = false;
        pauseOverlay.enabled = false;
    }
    public void resetScore() {
        score = 0;
        level = 1;
        interval = 1f;
        totalLines = 0;
        elapsedTime = 0;
        totalPieces = 0; 
    }

    public void pause() {
        isPaused = !isPaused;
        pauseOverlay.enabled = isPaused;
    }

    public bool checkForGoal() {
        if (gameMode == appManager.GlobalInfo.GameMode.arcade) {
            return false;
        }
        else if (gameMode == appManager.GlobalInfo.GameMode.score && score >= goal) {
            gameOver(true);
            return true;
        }
        else if (gameMode == appManager.GlobalInfo.GameMode.survival && totalPieces >= quantityOfPieces) {
            gameOver(true);
            return true;
        }
        else if (gameMode == appManager.GlobalInfo.GameMode.timeAttack && score >= goal) {
            gameOver(true);
            return true;
        }
        else {
            return false;
        }
    }
}
