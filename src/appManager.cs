/*
 * Builds the main menu's challenge list and hands the chosen settings to the game scene. Start
 * instantiates one prefab button per entry of the challenges array under challengePanel, labelled
 * with that entry's text. A click copies the entry's mode, goal, time limit and piece count into
 * the static GlobalInfo fields and then loads GameScene. Because GlobalInfo is static, those
 * values outlive the scene load, and gameManager reads them back in its Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class appManager : MonoBehaviour {
    public static int goal;
    public static GlobalInfo.GameMode gameMode;

    public GameObject challengePanel;
    public GameObject prefabButton;

    /// <summary>
    /// One menu entry. Each mode uses only some fields and leaves the rest at 0: score uses goal,
    /// survival uses pieces, and time attack uses goal plus timeLimit in seconds.
    /// </summary>
    private class Challenge
    {
        private string name;
        private string text;
        GlobalInfo.GameMode type;
        int goal;
        int timeLimit;
        int pieces;

        public Challenge(string name, string text, GlobalInfo.GameMode type, int goal, int timeLimit, int pieces)
        {
            this.name = name;
            this.text = text;
            this.type = type;
            this.goal = goal;
            this.timeLimit = timeLimit;
            this.pieces = pieces;
        }

        public string getName()
        {
            return name;
        }

        public string getText()
        {
            return text;
        }

        public GlobalInfo.GameMode getType()
        {
            return type;
        }

        public int getGoal()
        {
            return goal;
        }

        public int getTimeLimit()
        {
            return timeLimit;
        }

        public int getPieces()
        {
            return pieces;
        }
    }

    /// <summary>
    /// Array order is button order. For example, Time Attack 1 stores goal 1000 and timeLimit 60,
    /// so gameManager declares a win once score reaches 1000 at a landing, and a loss if 60 seconds
    /// of unpaused play pass first. A timeLimit of 0 switches the clock check off.
    /// </summary>
    private Challenge[] challenges = new []{
        new Challenge("Score 1", "Score 1", GlobalInfo.GameMode.score, 5000, 0, 0),
        new Challenge("Survival 1", "Survival 1", GlobalInfo.GameMode.survival, 0, 0, 50),
        new Challenge("Time Attack 1", "Time Attack 1", GlobalInfo.GameMode.timeAttack, 1000, 60, 0),
        new Challenge("Score 2", "Score 2", GlobalInfo.GameMode.score, 7500, 0, 0),
        new Challenge("Survival 2", "Survival 2", GlobalInfo.GameMode.survival, 0, 0, 75),
        new Challenge("Time Attack 2", "Time Attack 2", GlobalInfo.GameMode.timeAttack, 2000, 60, 0),
        new Challenge("Score 3", "Score 3", GlobalInfo.GameMode.score, 10000, 0, 0),
        new Challenge("Survival 3", "Survival 3", GlobalInfo.GameMode.survival, 0, 0, 120),
        new Challenge("Time Attack 3", "Time Attack 3", GlobalInfo.GameMode.timeAttack, 3000, 75, 0),
        new Challenge("Score 4", "Score 4", GlobalInfo.GameMode.score, 15000, 0, 0),
        new Challenge("Survival 4", "Survival 4", GlobalInfo.GameMode.survival, 0, 0, 150),
        new Challenge("Time Attack 4", "Time Attack 4", GlobalInfo.GameMode.timeAttack, 4000, 75, 0),
        new Challenge("Score 5", "Score 5", GlobalInfo.GameMode.score, 20000, 0, 0),
        new Challenge("Survival 5", "Survival 5", GlobalInfo.GameMode.survival, 0, 0, 200),
        new Challenge("Time Attack 5", "Time Attack 5", GlobalInfo.GameMode.timeAttack, 5000, 90, 0),
    };

    void Awake() {
        Screen.SetResolution(360, 640, false);
        Screen.fullScreen = false;
    }

    public void Start() {

        for(int i=0; i<challenges.Length; i++) {
            GameObject button = Instantiate(prefabButton);
            button.transform.SetParent(challengePanel.transform, false);
            button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            Button buttonComp = button.GetComponent<Button>();
            buttonComp.GetComponentInChildren<Text>().text = challenges[i].getText();
            // A fresh copy per iteration is needed because the lambda captures a variable, and a
            // for loop's i is one variable shared by all iterations. If i were read directly,
            // every button would see challenges.Length after the loop and index out of range.
            int index = i;
            // All four settings are written before startGame, since the game scene reads them only
            // once, in gameManager.Start.
            buttonComp.onClick.AddListener(() => {GlobalInfo.setGameMode((int)challenges[index].getType());
                                                GlobalInfo.setGoal(challenges[index].getGoal());
                                                GlobalInfo.setTimeLimit(challenges[index].getTimeLimit());
                                                GlobalInfo.setPiecesQuantity(challenges[index].getPieces());
                                                startGame();});
        }
    }

    public void startGame() {
        SceneManager.LoadScene("GameScene");
    }

    public void setGameMode(int setMode) {
        GlobalInfo.setGameMode(setMode);
    }

    public void setGoal(int setGoal) {
        GlobalInfo.setGoal(setGoal);
    }

    public void setTimeLimit(int setTime) {
        GlobalInfo.setTimeLimit(setTime);
    }

    /// <summary>
    /// Static store that survives scene loads. Its defaults are arcade (the first enum value), goal
    /// 0, timeLimit 0, piecesQuantity 0 and useNewBlocks false, so a game scene opened without a
    /// menu choice plays arcade with no timer.
    /// </summary>
    public static class GlobalInfo {
        public enum GameMode
        {
            arcade,
            score,
            survival,
            timeAttack,
        }
        private static int goal;

        private static GameMode gameMode;

        private static int timeLimit;

        private static int piecesQuantity;

        /// <summary>
        /// Read by gameManager.createPiece to decide whether a preview piece may receive an iron
        /// block; gameManager.Start sets it to true.
        /// </summary>
        private static bool useNewBlocks;
        
        public static GameMode getGameMode() {
            return gameMode;
        }

        /// <summary>
        /// The cast accepts any int; 0 to 3 map to arcade, score, survival and timeAttack in
        /// declaration order.
        /// </summary>
        public static void setGameMode(int setMode) {
            gameMode = (GameMode) setMode;
        }

        public static int getGoal() {
            return goal;
        }

        public static void setGoal(int setGoal) {
            goal = setGoal;
        }

        public static int getTimeLimit() {
            return timeLimit;
        }

        public static void setTimeLimit(int setTime) {
            timeLimit = setTime;
        }
        public static int getPiecesQuantity() {
            return piecesQuantity;
        }

        public static void setPiecesQuantity(int setPieces) {
            piecesQuantity = setPieces;
        }

        public static bool getUseNewBlocks() {
            return useNewBlocks;
        }

        public static void setUseNewBlocks(bool setUse) {
            useNewBlocks = setUse;
        }
    }
}
