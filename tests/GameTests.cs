using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the example's scenes and the stand-in's frames.
/// </summary>
public class GameTests
{
    private const float step = 0.05f;

    /// <summary>
    /// The scene builders live in a static dictionary, so registering them once serves every test.
    /// </summary>
    static GameTests()
    {
        Scenes.Register();
    }

    /// <summary>
    /// Rounded to whole frames: 1.1 s is 22 frames and 61 s is 1220.
    /// </summary>
    private static void wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / step); i++)
        {
            StandInHost.Frame(step);
        }
    }

    /// <summary>
    /// The key is down for this one frame only.
    /// </summary>
    private static void press(KeyCode key)
    {
        StandInHost.Frame(step, key);
    }

    /// <summary>
    /// The load happens at the end of the first frame, and the second frame runs the menu's Start.
    /// </summary>
    private static appManager menu()
    {
        SceneManager.LoadScene("MainMenu");
        wait(2 * step);
        return UnityEngine.Object.FindObjectOfType<appManager>();
    }

    /// <summary>
    /// The listeners run at once; the three frames then carry out what they asked for at frame end
    /// and let the new scene's behaviours start. The result is null when no game scene came up.
    /// </summary>
    private static gameManager click(Button button)
    {
        button.onClick.Invoke();
        wait(3 * step);
        return UnityEngine.Object.FindObjectOfType<gameManager>();
    }

    /// <summary>
    /// Reloads the menu on each call, so the button comes from a fresh panel.
    /// </summary>
    private static Button challenge(int number)
    {
        return menu().challengePanel.transform.GetChild(number - 1).GetComponent<Button>();
    }

    /// <summary>
    /// Sets the menu's choice and loads the game; with a kind, every piece is that one. Returns once
    /// the first piece has started.
    /// </summary>
    private static gameManager play(int mode, int goal = 0, int time = 0, int pieces = 0, int kind = -1)
    {
        // Seed 1 keeps the piece order the same in every run.
        StandInHost.Seed(1);
        appManager.GlobalInfo.setGameMode(mode);
        appManager.GlobalInfo.setGoal(goal);
        appManager.GlobalInfo.setTimeLimit(time);
        appManager.GlobalInfo.setPiecesQuantity(pieces);
        SceneManager.LoadScene("GameScene");
        // One frame builds the game scene at its end; the gameManager exists but has not run Start
        // yet.
        StandInHost.Frame(step);
        gameManager game = UnityEngine.Object.FindObjectOfType<gameManager>();
        // The swap has to come before Start, or the first piece would already be of another kind.
        if (kind >= 0)
        {
            // Every slot holds the same prefab; Instantiate copies it, so sharing one prefab is
            // enough.
            Transform only = game.pieces[kind];
            for (int i = 0; i < game.pieces.Length; i++)
            {
                game.pieces[i] = only;
            }
        }
        wait(2 * step);
        return game;
    }

    /// <summary>
    /// Landed pieces are disabled, so the first enabled one in creation order is the falling piece.
    /// The result is null when there is none, as after a loss.
    /// </summary>
    private static movement falling()
    {
        foreach (movement piece in UnityEngine.Object.FindObjectsOfType<movement>())
        {
            if (piece.enabled)
            {
                return piece;
            }
        }
        return null;
    }

    private static List<Vector2> blocks(gameManager game, movement piece)
    {
        List<Vector2> cells = new List<Vector2>();
        foreach (Transform block in piece.transform)
        {
            cells.Add(game.roundPos(block.position));
        }
        return cells;
    }

    /// <summary>
    /// The piece's blocks relative to its root, so a fall between turns does not count.
    /// </summary>
    private static string shape(gameManager game, movement piece)
    {
        // With the root at (4, 18) and a block at (3, 18), the block reads "-1,0" at any height.
        Vector2 root = game.roundPos(piece.transform.position);
        string text = "";
        foreach (Vector2 cell in blocks(game, piece))
        {
            text += (cell.x - root.x) + "," + (cell.y - root.y) + " ";
        }
        return text;
    }

    /// <summary>
    /// Lands blocks at the given x, y pairs as one landed piece, through gameManager.updateGrid.
    /// </summary>
    private static Transform land(gameManager game, params int[] cells)
    {
        GameObject root = new GameObject("Landed");
        // AddComponent runs Awake at once because the object is in the scene. Disabled, it gets no
        // Start or Update, and falling never returns it.
        movement piece = root.AddComponent<movement>();
        piece.enabled = false;
        for (int i = 0; i < cells.Length; i += 2)
        {
            GameObject block = new GameObject("Block");
            block.transform.SetParent(root.transform);
            // The root stays at the origin, so each block's world position is the given cell.
            block.transform.position = new Vector3(cells[i], cells[i + 1], 0);
        }
        game.updateGrid(piece);
        return root.transform;
    }

    /// <summary>
    /// Lands a block in every empty cell of rows 0 to top.
    /// </summary>
    private static Transform fillRows(gameManager game, int top)
    {
        // Only empty cells are filled. A piece already sitting in row 0 keeps its own cells, and
        // the row is full once that piece lands.
        List<int> cells = new List<int>();
        for (int y = 0; y <= top; y++)
        {
            for (int x = 0; x < gameManager.width; x++)
            {
                if (gameManager.grid[x, y] == null)
                {
                    cells.Add(x);
                    cells.Add(y);
                }
            }
        }
        return land(game, cells.ToArray());
    }

    /// <summary>
    /// True when the piece lies on the floor or on another piece's block.
    /// </summary>
    private static bool rests(gameManager game, movement piece)
    {
        foreach (Vector2 cell in blocks(game, piece))
        {
            // The floor test comes first, so y - 1 is never -1. The grid also holds the falling
            // piece's own blocks, which the parent check leaves out.
            if (cell.y == 0 || (gameManager.grid[(int)cell.x, (int)cell.y - 1] != null && gameManager.grid[(int)cell.x, (int)cell.y - 1].parent != piece.transform))
            {
                return true;
            }
        }
        return false;
    }

    private static void dropAndLand()
    {
        // After a hard drop the piece rests but is still enabled; 22 more frames carry it past the
        // next fall step so it lands.
        press(KeyCode.DownArrow);
        wait(1.1f);
    }

    [Fact]
    public void Menu_shows_a_button_per_challenge_in_a_portrait_window()
    {
        Transform panel = menu().challengePanel.transform;

        Assert.Equal(15, panel.childCount);
        for (int i = 0; i < 15; i++)
        {
            string[] kinds = {"Score ", "Survival ", "Time Attack "};
            // Labels cycle through the three kinds: i = 4 gives "Survival 2" and i = 14 gives
            // "Time Attack 5".
            Assert.Equal(kinds[i % 3] + (i / 3 + 1), panel.GetChild(i).GetComponentInChildren<Text>().text);
        }
        Assert.Equal(360, Screen.width);
        Assert.Equal(640, Screen.height);
    }

    [Fact]
    public void Challenge_click_starts_its_game_with_nothing_left_of_an_earlier_one()
    {
        // Challenge 2 is Survival 1 and challenge 3 is Time Attack 1. Waiting 61 s in Score 1 then
        // shows that no time limit was carried over.
        Assert.Equal("Remaining pieces: 49", click(challenge(2)).goalText.text);
        Assert.Equal("Remaining time: 60", click(challenge(3)).goalText.text);
        gameManager game = click(challenge(1));
        Assert.Equal("Needed score: 5000", game.goalText.text);
        wait(61);
        Assert.False(game.lostOverlay.enabled);
    }

    [Fact]
    public void Arcade_has_no_goal_and_no_time_limit_after_a_time_attack()
    {
        click(challenge(3));
        menu();
        // The arcade button comes after a time attack. A score far above any goal, a landing and
        // 61 s must bring neither a win nor a loss.
        gameManager game = click(Scenes.arcade);

        Assert.Equal("ARCADE MODE", game.goalText.text);
        game.score = 100000;
        dropAndLand();
        wait(61);
        Assert.False(game.winOverlay.enabled);
        Assert.False(game.lostOverlay.enabled);
    }

    [Fact]
    public void Moving_stops_at_walls_and_blocks_and_turning_follows_the_piece()
    {
        gameManager game = play(0, kind: 2);
        movement piece = falling();
        float x = piece.transform.position.x;
        press(KeyCode.RightArrow);
        Assert.Equal(x + 1, piece.transform.position.x);
        press(KeyCode.LeftArrow);
        Assert.Equal(x, piece.transform.position.x);
        // T blocks reach one column either side of the root, so the extra presses are held at the
        // walls: the root stops at 8 on the right and 1 on the left.
        for (int i = 0; i < 6; i++)
        {
            press(KeyCode.RightArrow);
        }
        Assert.Equal(8, piece.transform.position.x);
        for (int i = 0; i < 9; i++)
        {
            press(KeyCode.LeftArrow);
        }
        Assert.Equal(1, piece.transform.position.x);
        Vector2 root = game.roundPos(piece.transform.position);
        // The block sits two columns right of the root, next to the T's rightmost block, so a move
        // right must fail.
        land(game, (int)root.x + 2, (int)root.y);
        press(KeyCode.RightArrow);
        Assert.Equal(1, piece.transform.position.x);

        for (int kind = 0; kind < 7; kind++)
        {
            game = play(0, kind: kind);
            piece = falling();
            string start = shape(game, piece);
            press(KeyCode.UpArrow);
            string turned = shape(game, piece);
            press(KeyCode.UpArrow);
            // Kinds run I, O, T, S, Z, L, J. Only O is unchanged after one turn; I, O, S and Z are
            // back after two, while T, L and J are not.
            Assert.Equal(kind == 1, turned == start);
            Assert.Equal(kind == 0 || kind == 1 || kind == 3 || kind == 4, shape(game, piece) == start);
        }

        game = play(0, kind: 0);
        piece = falling();
        press(KeyCode.UpArrow);
        string upright = shape(game, piece);
        for (int i = 0; i < 6; i++)
        {
            press(KeyCode.LeftArrow);
        }
        press(KeyCode.UpArrow);
        Assert.Equal(upright, shape(game, piece));
        Assert.Equal(0, piece.transform.position.x);
    }

    [Fact]
    public void Falling_steps_down_and_a_hard_drop_lands_on_the_next_step()
    {
        gameManager game = play(0);
        movement piece = falling();
        float y = piece.transform.position.y;
        wait(1.1f);
        Assert.Equal(y - 1, piece.transform.position.y);

        // The next piece waits right of the board until the falling one lands.
        movement next = null;
        foreach (movement other in UnityEngine.Object.FindObjectsOfType<movement>())
        {
            if (other.transform.position.x > gameManager.width)
            {
                next = other;
            }
        }
        press(KeyCode.DownArrow);
        Assert.True(rests(game, piece));
        Assert.True(piece.enabled);
        wait(1.1f);
        Assert.False(piece.enabled);
        Assert.Same(next, falling());

        dropAndLand();
        Assert.False(next.enabled);
        Assert.True(rests(game, next));
        // The second piece lands on the first, so its root is above row 1.
        Assert.True(next.transform.position.y > 1);
    }

    [Fact]
    public void Lines_score_by_the_square_bring_rows_down_and_raise_the_level()
    {
        gameManager game = play(0);
        press(KeyCode.DownArrow);
        // After the hard drop, row 0 is filled around the piece; the marker lands two rows up to
        // show the rows above coming down.
        fillRows(game, 0);
        Transform marker = land(game, 0, 2).GetChild(0);
        wait(1.1f);
        Assert.Equal("Score: 100", game.scoreText.text);
        Assert.Equal("Lines: 1", game.linesText.text);
        Assert.Equal("Level: 1", game.levelText.text);
        Assert.Same(marker, gameManager.grid[0, 1]);
        Assert.Equal(1, marker.position.y);

        press(KeyCode.F2);
        wait(2 * step);
        press(KeyCode.DownArrow);
        fillRows(game, 1);
        wait(1.1f);
        // These texts count only the second clear: two rows at once score 400, four times the 100
        // for one row.
        Assert.Equal("Score: 400", game.scoreText.text);
        Assert.Equal("Lines: 2", game.linesText.text);
        Assert.Equal("Level: 2", game.levelText.text);
        press(KeyCode.F2);
        Assert.Equal(1f, game.getInterval());
    }

    [Fact]
    public void Iron_block_is_lost_and_its_block_kept_when_its_row_is_full()
    {
        gameManager game = play(0);
        press(KeyCode.DownArrow);
        Transform block = fillRows(game, 0).GetChild(0);
        int x = (int)block.position.x;
        // The iron copy sits under the first filled block at its local origin.
        UnityEngine.Object.Instantiate(game.ironBlock).transform.SetParent(block, false);
        wait(1.1f);

        Assert.Equal("Lines: 1", game.linesText.text);
        // After the clear, the same block Transform is still in the grid at (x, 0), and the iron
        // block under it is gone.
        Assert.Same(block, gameManager.grid[x, 0]);
        Assert.Equal(0, block.childCount);
    }

    [Fact]
    public void Win_comes_on_landing_by_each_mode_goal()
    {
        gameManager game = play(1, goal: 1000);
        // Reaching the score is not enough: the single frame must bring no win until a piece
        // lands.
        game.score = 1000;
        wait(step);
        Assert.False(game.winOverlay.enabled);
        dropAndLand();
        Assert.True(game.winOverlay.enabled);
        Assert.True(game.isGameOver);

        // Mode 2 with two pieces wins on the second landing only.
        game = play(2, pieces: 2);
        dropAndLand();
        Assert.False(game.winOverlay.enabled);
        dropAndLand();
        Assert.True(game.winOverlay.enabled);

        game = play(3, goal: 1000, time: 60);
        game.score = 1000;
        dropAndLand();
        Assert.True(game.winOverlay.enabled);
    }

    [Fact]
    public void Loss_by_the_top_row_no_room_or_the_clock()
    {
        gameManager game = play(0);
        land(game, 0, gameManager.height - 1);
        dropAndLand();
        Assert.True(game.lostOverlay.enabled);

        game = play(0);
        // The piece is pushed to the left wall before the drop. The five blocks in row 19 then
        // stand where the test expects the next piece, which finds no room.
        for (int i = 0; i < 6; i++)
        {
            press(KeyCode.LeftArrow);
        }
        press(KeyCode.DownArrow);
        land(game, 4, 19, 5, 19, 6, 19, 7, 19, 8, 19);
        wait(1.1f);
        Assert.True(game.lostOverlay.enabled);
        Assert.Null(falling());

        game = play(3, goal: 100000, time: 2);
        // Three paused seconds must not use up the two-second limit; two playing seconds then do.
        press(KeyCode.P);
        wait(3);
        press(KeyCode.P);
        Assert.False(game.lostOverlay.enabled);
        wait(2);
        Assert.True(game.lostOverlay.enabled);
        Assert.Equal("Remaining time: 0", game.goalText.text);
    }

    [Fact]
    public void Pause_stops_play_and_restart_or_menu_leave_it()
    {
        gameManager game = play(3, goal: 100000, time: 60);
        movement piece = falling();
        float y = piece.transform.position.y;
        press(KeyCode.P);
        wait(2);
        Assert.True(game.pauseOverlay.enabled);
        Assert.Equal(y, piece.transform.position.y);
        Assert.Equal("Remaining time: 60", game.goalText.text);
        press(KeyCode.P);
        wait(1.1f);
        Assert.False(game.pauseOverlay.enabled);
        Assert.True(piece.transform.position.y < y);

        game.score = 500;
        // Not paused, R and M change nothing: the same piece falls and the score stays 500.
        press(KeyCode.R);
        press(KeyCode.M);
        Assert.Same(piece, falling());
        Assert.Equal(500, game.score);

        // From pause, R starts again with a new falling piece and play running.
        press(KeyCode.P);
        press(KeyCode.R);
        piece = falling();
        y = piece.transform.position.y;
        wait(1.1f);
        Assert.False(game.isPaused);
        Assert.True(piece.transform.position.y < y);

        press(KeyCode.KeypadPlus);
        land(game, 0, gameManager.height - 1);
        dropAndLand();
        Assert.True(game.lostOverlay.enabled);
        press(KeyCode.R);
        wait(step);
        Assert.False(game.lostOverlay.enabled);
        Assert.Equal("Score: 0", game.scoreText.text);
        Assert.Equal("Level: 1", game.levelText.text);
        foreach (Transform cell in gameManager.grid)
        {
            // After the restart, the grid may hold only the new falling piece's blocks.
            Assert.True(cell == null || cell.parent == falling().transform);
        }

        piece = falling();
        press(KeyCode.F2);
        wait(2 * step);
        Assert.NotSame(piece, falling());
        press(KeyCode.P);
        // P then M leaves for the menu; one frame loads it.
        press(KeyCode.M);
        wait(step);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<appManager>());
    }

    [Fact]
    public void Debug_keys_change_level_and_score()
    {
        gameManager game = play(0);
        // Plus and minus move the level by one; multiply, divide and backspace are expected to
        // give scores of 1000, 0 and 10000 in turn.
        press(KeyCode.KeypadPlus);
        Assert.Equal(2, game.level);
        press(KeyCode.KeypadMinus);
        Assert.Equal(1, game.level);
        press(KeyCode.KeypadMultiply);
        Assert.Equal(1000, game.score);
        press(KeyCode.KeypadDivide);
        Assert.Equal(0, game.score);
        press(KeyCode.Backspace);
        Assert.Equal(10000, game.score);
    }
}
