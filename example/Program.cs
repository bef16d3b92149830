/*
 * Runs the game without a window, fed from standard input. It registers the two scenes built in
 * code, loads the menu and runs two frames so the menu is built and started, then prints the
 * screen. Each input line is split into words and handed to run. run presses one key for a frame,
 * waits some seconds of frames, or clicks a menu button. After an understood command the screen is
 * printed again; otherwise the list of commands is printed. show prints the menu's buttons when an
 * appManager exists and the board when a gameManager exists.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part on the stand-in: loads the menu, reads one command a line from standard
/// input, runs its frames and prints the screen as text. A first argument seeds Random.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds per frame, so 20 frames make one second.
    /// </summary>
    private const float step = 0.05f;

    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            // int.Parse throws on a non-number; a fixed seed makes the piece order repeat from run
            // to run.
            StandInHost.Seed(int.Parse(args[0]));
        }
        // Must come before LoadScene, since the frame that loads a scene looks its builder up by
        // name.
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // Two frames: the first builds the menu at its end, and the second starts it.
        wait(2 * step);
        show();
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            // Kept so that a scene change can be told by a different first behaviour afterwards,
            // since a destroyed one compares equal to null.
            MonoBehaviour shown = UnityEngine.Object.FindObjectOfType<MonoBehaviour>();
            if (run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                // A scene loaded at the end of the command's last frame starts in the next one.
                if (UnityEngine.Object.FindObjectOfType<MonoBehaviour>() != shown)
                {
                    StandInHost.Frame(step);
                }
                show();
            }
            else
            {
                Console.WriteLine("Commands: click 1-15, click arcade, wait SECONDS, or one key of " + string.Join(", ", Enum.GetNames<KeyCode>()));
            }
        }
    }

    private static void wait(float seconds)
    {
        // The frame count is rounded, so 1.1 seconds gives 22 frames, and a negative or tiny time
        // gives none.
        for (int i = 0; i < Math.Round(seconds / step); i++)
        {
            StandInHost.Frame(step);
        }
    }

    /// <summary>
    /// False, with nothing run, when the command is not understood here.
    /// </summary>
    private static bool run(string[] words)
    {
        float seconds;
        // Key names match exactly and are case-sensitive; the key is down for one frame only.
        if (words.Length == 1 && Enum.IsDefined(typeof(KeyCode), words[0]))
        {
            StandInHost.Frame(step, Enum.Parse<KeyCode>(words[0]));
            return true;
        }
        // The invariant culture makes "1.5" parse the same in every locale.
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            wait(seconds);
            return true;
        }
        // Clicks are taken only while the menu's appManager is in the scene.
        appManager app = UnityEngine.Object.FindObjectOfType<appManager>();
        if (words.Length != 2 || words[0] != "click" || app == null)
        {
            return false;
        }
        Button target = words[1] == "arcade" ? Scenes.arcade : null;
        int number;
        // Numbers are 1-based, so "click 1" is the panel's first child; a number past the child
        // count leaves target null.
        if (int.TryParse(words[1], out number) && number >= 1 && number <= app.challengePanel.transform.childCount)
        {
            target = app.challengePanel.transform.GetChild(number - 1).GetComponent<Button>();
        }
        if (target == null)
        {
            return false;
        }
        // One frame follows so that destroys or a scene load asked for during the click happen
        // before the screen is printed.
        target.onClick.Invoke();
        StandInHost.Frame(step);
        return true;
    }

    private static void show()
    {
        appManager app = UnityEngine.Object.FindObjectOfType<appManager>();
        gameManager game = UnityEngine.Object.FindObjectOfType<gameManager>();
        if (app != null)
        {
            Console.WriteLine("Window " + Screen.width + " x " + Screen.height);
            for (int i = 0; i < app.challengePanel.transform.childCount; i++)
            {
                // The label sits on the button's Text child, which GetComponentInChildren reaches
                // after the button itself.
                Console.WriteLine("  click " + (i + 1) + ": " + app.challengePanel.transform.GetChild(i).GetComponentInChildren<Text>().text);
            }
            Console.WriteLine("  click arcade: " + Scenes.arcade.GetComponentInChildren<Text>().text);
        }
        if (game != null)
        {
            showGame(game);
        }
    }

    /// <summary>
    /// '#' a landed block, 'X' one that carries an iron block, '@' the falling piece and, right of
    /// the board, the forecast.
    /// </summary>
    private static void showGame(gameManager game)
    {
        Console.WriteLine(game.scoreText.text + "   " + game.levelText.text + "   " + game.linesText.text + "   " + game.goalText.text);
        // The first enabled overlay in the order won, lost, paused is the one named.
        string overlay = game.winOverlay.enabled ? "won" : game.lostOverlay.enabled ? "lost" : game.pauseOverlay.enabled ? "paused" : "none";
        Console.WriteLine("Overlay: " + overlay);
        // Fifteen columns: the board, a divider at x == width, and room for the forecast; columns
        // past the board start blank.
        char[,] cells = new char[15, gameManager.height];
        for (int y = 0; y < gameManager.height; y++)
        {
            for (int x = 0; x < 15; x++)
            {
                cells[x, y] = x >= gameManager.width ? ' ' : gameManager.grid[x, y] == null ? '.' : gameManager.grid[x, y].childCount > 0 ? 'X' : '#';
            }
        }
        // The falling piece is enabled; a disabled piece at or right of the board edge is the
        // forecast. Landed pieces are already in the grid.
        foreach (movement piece in UnityEngine.Object.FindObjectsOfType<movement>())
        {
            if (piece.enabled || piece.transform.position.x >= gameManager.width)
            {
                foreach (Transform block in piece.transform)
                {
                    Vector2 pos = game.roundPos(block.position);
                    // Blocks outside the 15 columns or the board's rows are not drawn.
                    if (pos.x >= 0 && pos.x < 15 && pos.y >= 0 && pos.y < gameManager.height)
                    {
                        cells[(int)pos.x, (int)pos.y] = '@';
                    }
                }
            }
        }
        // The top row is printed first, so y grows upward on screen; TrimEnd drops the blank
        // forecast columns.
        for (int y = gameManager.height - 1; y >= 0; y--)
        {
            string row = "|";
            for (int x = 0; x < 15; x++)
            {
                row += x == gameManager.width ? '|' : cells[x, y];
            }
            Console.WriteLine(row.TrimEnd());
        }
        Console.WriteLine("+----------+");
    }
}
