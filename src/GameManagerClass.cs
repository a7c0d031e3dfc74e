/*
 * Runs one match: a countdown, tip-off, the game clock, temporary score banners and the
 * end-of-game flow with its reload. Awake finds the scene objects and hides the texts;
 * PlayersAreReady starts the countdown coroutine, which leads to StartTheGame. The clock callback
 * only raises timeisUp, and GameHasEnded does the end handling. Delays run through Invoke with
 * method names as strings, so renaming disablePoints, cancelShowPoints or counterGameOver silently
 * breaks them. ReloadTheGame resets the shared flags and restarts the countdown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GameManagerClass : MonoBehaviour
{
    /// <summary>
    /// Shown in order: "GET READY" for 2 s, "IN" for 0.45 s, then each number for 1 s, 5.45 s in
    /// all.
    /// </summary>
    private string[] counterArray = {"GET READY", "IN", "3", "2", "1"};

    private bool gameStarted;
    private bool timeisUp;
    /// <summary>
    /// Counter, not a flag: GameHasEnded acts only while it is 0, and ReloadTheGame sets it back to
    /// 0.
    /// </summary>
    private int iGameHasEnded;

    private BallClass ball;

    private TextMeshProUGUI counter;

    private TextMeshProUGUI winner;
    private TextMeshProUGUI points;

    private PlayerData singlePlayerData;

    private Vector3 defaultWinnerPosition;

    private TimerClass gameClock;

    private AudioSource whistle;
    private AudioSource doubleWhistle;

    private GameMenuClass gameMenu;
    private PlayerInputManagerClass playerInputManager;

    private void Awake()
    {
        gameStarted = false;
        iGameHasEnded = 0;
        timeisUp = false;

        ball = GameObject.FindGameObjectWithTag("Ball").GetComponent<BallClass>();

        counter = GameObject.Find("Counter").GetComponent<TextMeshProUGUI>();
        counter.enabled = false;

        winner = GameObject.Find("Winner").GetComponent<TextMeshProUGUI>();
        winner.enabled = false;

        points = GameObject.Find("Points").GetComponent<TextMeshProUGUI>();
        points.enabled = false;

        gameClock = GameObject.Find("GameClock").GetComponent<TimerClass>();
        gameClock.enabled = false;
        gameClock.SetCallbackForAfterTimeIsUp(CallbackForGameClock);

        // Captured before setWinner shifts the text, so each shift starts from this base rather
        // than adding up.
        defaultWinnerPosition = winner.GetComponent<RectTransform>().position;

        whistle = GameObject.Find("referee-whistle-blow").GetComponent<AudioSource>();
        doubleWhistle = GameObject.Find("referee-double-whistle-blow").GetComponent<AudioSource>();

        gameMenu = GameObject.Find("DemoMenu").GetComponent<GameMenuClass>();
        // Called from this Awake, possibly before GameMenuClass.Awake, which is why
        // showReloadButton looks up its button itself.
        gameMenu.showReloadButton(false);

        playerInputManager = GameObject.Find("PlayerInputManager").GetComponent<PlayerInputManagerClass>();
    }

    private void Start()
    {
        // Only the singleplayer demo registers its player as ID 1 on team 1 and starts at once;
        // other scenes wait for a PlayersAreReady call.
        if(SceneManager.GetActiveScene().name == "Blob-Singleplayer-Demo")
        {
            singlePlayerData = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerData>();
            singlePlayerData.ID = 1;

            GetComponent<GameStatistics>().getTeam(1).addPlayer(singlePlayerData);

            PlayersAreReady();
        }
    }

    private void Update()
    {
    }

    public bool IsGameStarted()
    {
        return gameStarted;
    }

    public void PlayersAreReady()
    {
        // The clock is enabled here but started only in StartTheGame, after the countdown.
        gameClock.enabled = true;
        StartCoroutine(startTheCounter());
    }

    private void setTheCounter(string counterText)
    {
        counter.text = counterText;
    }

    private void counterGameOver()
    {
        setTheCounter("GAME HAS ENDED");
        counter.enabled = true;
        gameMenu.showReloadButton(true);
    }

    private IEnumerator startTheCounter()
    {
        counter.enabled = true;
    
        foreach(string s in counterArray)
        {
            float endTimeForCounter = 1f;

            if(s == "GET READY")
            {
                endTimeForCounter = 2f;
            }

            if(s == "IN")
            {
                endTimeForCounter = 0.45f;
            }

            setTheCounter(s);

            yield return new WaitForSeconds(endTimeForCounter);
        }

        counter.enabled = false;

        StartTheGame();
    }

    private void StartTheGame()
    {
        ball.Tippoff();
        gameStarted = true;

        whistle.Play();

        gameClock.StartTimer();
    }

    public void setAndShowPointsTemporary(int winnerForTeamID, string pointsText)
    {
        setWinner(winnerForTeamID);
        setThePoints(pointsText);
        showPointsTemporary();
    }

    private void setThePoints(string pointsText)
    {
        points.text = pointsText;
    }

    /// <summary>
    /// Team 1 moves the text 37 units left of its base position and team 2 moves it 37 units right;
    /// any other ID keeps its last position.
    /// </summary>
    private void setWinner(int teamID)
    {
        if(teamID == 1)
        {
            winner.GetComponent<RectTransform>().position = new Vector3(defaultWinnerPosition.x - 37f, defaultWinnerPosition.y, defaultWinnerPosition.z);
        }
        else if(teamID == 2)
        {
            winner.GetComponent<RectTransform>().position = new Vector3(defaultWinnerPosition.x + 37f, defaultWinnerPosition.y, defaultWinnerPosition.z);
        }
    }

    private void showPointsTemporary()
    {
        enablePointsTemporary();

        // The banner hides after 3 s unless cancelShowPoints hides it sooner.
        Invoke("disablePoints", 3f);
    }

    public void cancelShowPointsTemporary()
    {
        // After 0.24 s, a banner still waiting to hide is hidden at once; one already hidden is
        // left alone.
        Invoke("cancelShowPoints", 0.24f);
    }

    private void cancelShowPoints()
    {
        if(IsInvoking("disablePoints"))
        {
            CancelInvoke("disablePoints");
            disablePoints();
        }
    }

    private void enablePointsTemporary()
    {
        winner.enabled = true;
        points.enabled = true;
    }

    private void disablePoints()
    {
        winner.enabled = false;
        points.enabled = false;

        // After the game ends, hiding the banner schedules the final message 3.5 s later, and that
        // message also shows the reload button.
        if(iGameHasEnded > 0)
        {
            Invoke("counterGameOver", 3.5f);
        }
    }

    public bool getTimeIsUp()
    {
        return timeisUp;
    }

    private void CallbackForGameClock()
    {
        timeisUp = true;
    }

    public void GameHasEnded(bool bGameHasEnded)
    {
        // Only the first true call counts until a reload; later calls do nothing.
        if(bGameHasEnded && (iGameHasEnded < 1))
        {
            iGameHasEnded++;
            doubleWhistle.Play();

            ball.AreBallResetsAllowed(false);

            Debug.Log("Game has ended.");
            
            // If a hide was pending, this runs disablePoints now, which schedules the end message
            // because the counter is already 1; the banner is then shown again with no hide
            // scheduled.
            cancelShowPoints();
            enablePointsTemporary();
        }
    }

    public void ReloadTheGame()
    {
        // Does nothing before the game has ended. A pending end message is cancelled so it cannot
        // appear in the new game.
        if(iGameHasEnded > 0)
        {
            gameClock.ResetTimer();

            gameStarted = false;
            timeisUp = false;
            iGameHasEnded = 0;

            if(IsInvoking("counterGameOver"))
            {
                CancelInvoke("counterGameOver");
            }

            playerInputManager.ResetPlayerPositions();

            ball.ResetBallToStart();

            ball.AreBallResetsAllowed(true);

            GetComponent<GameStatistics>().resetGameStatistics();

            PlayersAreReady();
        }
    }
}
