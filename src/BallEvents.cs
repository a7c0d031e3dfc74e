/*
 * Links ball events to scoring, sounds and the game clock, with every reference found by scene
 * object name in Awake. Once AfterTippoff turns on counting, each BeforeResetBall scores by the
 * half the ball rests in, shows the score, and ends the game once time is up and the scores
 * differ. Player hits start the clock and Ground contact stops it.
 */
using UnityEngine;

public class BallEvents : MonoBehaviour
{
    Rigidbody2D rb;
    GameManagerClass gameManager;
    GameStatistics gameStats;
    TimerClass gameClock;
    bool pointCountingIsAllowed;
    AudioSource whistle;
    AudioSource playerHitTheBall;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManagerClass>();
        gameStats = GameObject.Find("GameManager").GetComponent<GameStatistics>();
        gameClock = GameObject.Find("GameClock").GetComponent<TimerClass>();

        whistle = GameObject.Find("referee-whistle-blow").GetComponent<AudioSource>();
        playerHitTheBall = GameObject.Find("volleyball-hit").GetComponent<AudioSource>();
    }

    // TIPP-OFF EVENTS
    public void AfterTippoff()
    {
        pointCountingIsAllowed = true;
        gameClock.StartTimer();
    }

    public void AfterStartPlayTheBallCoroutine()
    {
        gameClock.StartTimer();
    }

    public void BeforeResetBall()
    {
        // Until AfterTippoff, and again after the game has ended, resets score nothing.
        if (pointCountingIsAllowed) 
        { 
            SetPoints();
        }

        gameStats.displayPoints();

        // A tie after time is up keeps the game going, and the check repeats on every later reset
        // until one team leads.
        if (gameManager.getTimeIsUp() && !Draw())
        {
            pointCountingIsAllowed = false;
            gameManager.GameHasEnded(true);
        }
    }

    public void AfterResetBall()
    {
        
    }

    // COLLISION EVENTS
    public void WhenPlayerBallCollission()
    {
        playerHitTheBall.Play();
    }

    public void WhenBallGroundCollission(int groundCollissionCounter)
    {
        // Only the first ground contact, when the counter is 0, blows the whistle.
        if (groundCollissionCounter == 0)
        {
            whistle.Play();
        }
    }

    // TIMER-HELPER EVENTS
    void OnCollisionEnter2D(Collision2D collision)
    {
        //start timer when ball gets hit by a player
        if (collision.collider.tag == "Player")
        {
            gameClock.StartTimer();
            // Feature: Temporarily points on ground
            gameManager.cancelShowPointsTemporary();
        }

        //stop timer when ball gets low
        if (collision.collider.tag == "Ground")
        {
            gameClock.StopTimer();
        }
    }

    private void SetPoints()
    {
        // A ball resting at x > 0 earns team 1 a point only if team 1 already holds the winner
        // flag; otherwise the flag just moves to team 1. For example, if team 2 holds the flag and
        // the ball is at x = 3, team 1 takes the flag with no point, and the next such reset adds
        // one. At x = 0 nothing changes.
        if (rb.transform.position.x > 0)
        {
            if (gameStats.getTeam(1).hasActiveWinner())
            {
                gameStats.getTeam(1).addAPoint();
            }
            else
            {
                gameStats.getTeam(1).setWinner(true);
                gameStats.getTeam(2).setWinner(false);
            }
        }
        else if (rb.transform.position.x < 0)
        {
            if (gameStats.getTeam(2).hasActiveWinner())
            {
                gameStats.getTeam(2).addAPoint();
            }
            else
            {
                gameStats.getTeam(2).setWinner(true);
                gameStats.getTeam(1).setWinner(false);
            }
        }
    }

    private bool Draw()
    {
        // Integer scores that differ by less than 1 are equal, for example 5 : 5.
        if(Mathf.Abs(gameStats.getTeam(1).getPoints() - gameStats.getTeam(2).getPoints()) < 1) 
        { 
            return true;
        }
        else
        {
            return false;
        }
    }
}
