using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the two scenes that the editor would hold, and registers them with the stand-in.
/// Blocks are blank: no art.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The menu's Arcade button, as last built.
    /// </summary>
    public static Button arcade;

    /// <summary>
    /// Block offsets from each piece's root, in the order I, O, T, S, Z, L, J.
    /// </summary>
    private static readonly int[][] shapes = new[]{
        new[]{-1, 0, 0, 0, 1, 0, 2, 0},
        new[]{0, 0, 1, 0, 0, 1, 1, 1},
        new[]{-1, 0, 0, 0, 1, 0, 0, 1},
        new[]{-1, 0, 0, 0, 0, 1, 1, 1},
        new[]{-1, 1, 0, 1, 0, 0, 1, 0},
        new[]{-1, 0, 0, 0, 1, 0, 1, 1},
        new[]{-1, 1, -1, 0, 0, 0, 1, 0},
    };

    public static void Register()
    {
        StandInHost.RegisterScene("MainMenu", mainMenu);
        StandInHost.RegisterScene("GameScene", gameScene);
    }

    private static void mainMenu()
    {
        appManager app = new GameObject("appManager").AddComponent<appManager>();
        app.challengePanel = new GameObject("ChallengePanel");
        app.prefabButton = StandInHost.Prefab(button(""));
        arcade = button("Arcade").GetComponent<Button>();
        arcade.onClick.AddListener(() => {app.setGameMode(0);
                                          app.setGoal(0);
                                          app.setTimeLimit(0);
                                          app.startGame();});
    }

    private static GameObject button(string label)
    {
        GameObject button = new GameObject("Button");
        button.AddComponent<Button>();
        GameObject text = new GameObject("Text");
        text.AddComponent<Text>().text = label;
        text.transform.SetParent(button.transform, false);
        return button;
    }

    private static void gameScene()
    {
        gameManager game = new GameObject("gameManager").AddComponent<gameManager>();
        game.pieces = new Transform[shapes.Length];
        for (int i = 0; i < shapes.Length; i++)
        {
            game.pieces[i] = piece(i);
        }
        game.ironBlock = StandInHost.Prefab(new GameObject("IronBlock"));
        game.scoreText = new GameObject("ScoreText").AddComponent<Text>();
        game.levelText = new GameObject("LevelText").AddComponent<Text>();
        game.linesText = new GameObject("LinesText").AddComponent<Text>();
        game.goalText = new GameObject("GoalText").AddComponent<Text>();
        game.lostOverlay = new GameObject("LostOverlay").AddComponent<Canvas>();
        game.winOverlay = new GameObject("WinOverlay").AddComponent<Canvas>();
        game.pauseOverlay = new GameObject("PauseOverlay").AddComponent<Canvas>();
    }

    /// <summary>
    /// O does not turn; I, S and Z flip between two states; T, L and J turn all the way round.
    /// </summary>
    private static Transform piece(int kind)
    {
        GameObject root = new GameObject("IOTSZLJ".Substring(kind, 1));
        movement move = root.AddComponent<movement>();
        move.shouldRotate = kind != 1;
        move.rotate360 = kind == 2 || kind >= 5;
        for (int i = 0; i < 8; i += 2)
        {
            GameObject block = new GameObject("Block");
            block.transform.SetParent(root.transform);
            block.transform.position = new Vector3(shapes[kind][i], shapes[kind][i + 1], 0);
        }
        return StandInHost.Prefab(root).transform;
    }
}
