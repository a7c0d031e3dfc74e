/*
 * Drives a volleyball-style ball on a 2D Rigidbody. It holds the ball weightless until tip-off or
 * a countdown, caps linear and angular speed every physics step, and counts ground touches to
 * trigger a reset to one side. Player contacts pass through OnCollisionEnter2D, which enforces a
 * three-contacts-per-team rule by toggling collisions with a team's players and damps the ball. A
 * collision can also arm two short checks that then run from FixedUpdate: a velocity listener that
 * merges rapid repeat contacts near a wall or the net, and a counter that drops the ball through a
 * grounded player it has rested on too long.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;
using System.Collections;

public class BallClass : MonoBehaviour 
{
    SpriteRenderer sr;
    Rigidbody2D rb;
    /// <summary>
    /// noGravity is never assigned, so it stays 0 and AddGravity(false) sets gravityScale to 0.
    /// </summary>
    float originalGravity, noGravity;
    [SerializeField] float maxSpeed = 70f;
    [SerializeField] float maxRotationSpeed = 1800f;
    [SerializeField] float maxBallDistanceForVL = 10f;
    [SerializeField] float maxWallDistanceForVL = 15f;
    [SerializeField] float maxNetDistanceForVL = 11f;
    float nearestPlayerToWallDistance = 0;
    [SerializeField] int maxTouchdownsUntilReset = 3;
    [SerializeField] Vector2 impactSpeedModifier = new Vector2(0.9f, 0.8f);

    [SerializeField] Vector3 leftSideBallPosition = new Vector3(-19.7f, 10.5f, 1f);
    [SerializeField] Vector3 rightSideBallPosition = new Vector3(19.7f, 10.5f, 1);
    [SerializeField] Vector3 startPosition = new Vector3(0, 32f, 0);

    [SerializeField] Vector2 lowVerticalVelocityMultiplicatorRate = new Vector2(1.4f, 1.8f);

    /// <summary>
    /// Team IDs come from PlayerData.TEAM.ID, and lastPlayingTeamId 0 means no team has touched the
    /// ball since the last reset. playerContactsAfterInitialContact is a snapshot of teamContacts
    /// taken during a velocity listener, with 0 meaning not yet taken.
    /// </summary>
    int onGroundImpacts = 0, currentPlayingTeamId, lastPlayingTeamId = 0, teamContacts = 0, playerContactsAfterInitialContact = 0;
    bool bVelocityListener, bPlayerBallInteractionTooMuchVelocityFixActivated, bAreBallResetsAllowed = true;
    TextMeshProUGUI counter;
    /// <summary>
    /// Players touching the ball while a velocity listener runs, keyed by the Time.time of the
    /// contact; cleared when the listener ends.
    /// </summary>
    Dictionary<float, GameObject> loggedPlayerCollisions;

    [SerializeField] int maxBallDistanceForBalancationFix = 10;
    [SerializeField] int maxBallBalancingIterationsForFix = 100;
    /// <summary>
    /// Number of consecutive fixed steps the ball has stayed close to a grounded player; 0 means no
    /// balancing check is running.
    /// </summary>
    int ballBalancationFixIterator = 0;

    /// <summary>
    /// Kept so that a player touch or ResetBallToStart can stop the countdown started by ResetBall.
    /// </summary>
    Coroutine playTheBallCoroutine;
    Vector3 randomStartPosition;
    BallEvents ballEvents;

    GameObject currentPlayer;
    PlayerClass currentPlayerClass;

    public void AreBallResetsAllowed(bool bBallResetsAreAllowed)
    {
        bAreBallResetsAllowed = bBallResetsAreAllowed;
    }

    /// <summary>
    /// The ball starts hidden and weightless at startPosition, and Tippoff later shows it and
    /// restores gravity. originalGravity must be read before AddGravity(false) overwrites
    /// gravityScale.
    /// </summary>
    void Awake()
    {
        loggedPlayerCollisions = new Dictionary<float, GameObject>();
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = false;
        rb = GetComponent<Rigidbody2D>();
        rb.transform.position = startPosition;
        originalGravity = rb.gravityScale;
        AddGravity(false);
        Physics2D.IgnoreCollision(GetComponent<Collider2D>(), GameObject.FindGameObjectWithTag("PlayerWall").transform.GetComponent<Collider2D>(), true);
        counter = GameObject.Find("Counter").GetComponent<TextMeshProUGUI>();
        ballEvents = GetComponent<BallEvents>();
    }

    void FixedUpdate()
    {
        // Below y 0 the ball stops touching players; ResetBall or ResetBallToStart turns player
        // collisions back on.
        if (rb.position.y < 0)
        {
            IgnoreCollissionWithAllPlayers(true);
        }
            
        // The listener checks run before the speed clamps below, so they see the values the
        // physics step produced.
        if (bVelocityListener)
        {
            ListenToVelocities();
            TooMuchPlayerBallContactsFix();
        }

        if (bPlayerBallInteractionTooMuchVelocityFixActivated)
        {
            PlayerBallInteractionTooMuchVelocityFix();
        }

        if (Math.Abs(rb.angularVelocity) > maxRotationSpeed)
        {
            rb.angularVelocity = rb.angularVelocity > 0 ? maxRotationSpeed : maxRotationSpeed * -1;
        }

        if (Keyboard.current != null)
        {
            if (Keyboard.current.oKey.isPressed)
                Debug.Log("o-Key was pressed!");
        }

        // A balancing check started by a player collision continues here each step, passing null
        // so the stored player is reused.
        if (ballBalancationFixIterator > 0)
        {
            CheckIfBallBalancation(null);
        }

        // Scales velocity down to maxSpeed while keeping its direction: (60, 60) has a magnitude
        // of about 84.9 and becomes about (49.5, 49.5).
        if (rb.velocity.magnitude > maxSpeed)
        {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }

        // With the default of 3, the fourth ground touch triggers a reset. While resets are
        // disallowed, ResetBall leaves onGroundImpacts unchanged, so this fires again on every
        // fixed step.
        if (onGroundImpacts > maxTouchdownsUntilReset)
        {
            ResetBall();
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "PlayerWall")
        {
            Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>(), true);
        }

        if (collision.collider.tag == "Player")
        {
            // A touch during the countdown cancels it and hides the counter, and AddGravity(true)
            // below then lets the ball fall.
            StopPlayTheBallCoroutine();

            // This must run before PlayByMaximumHitsPerSideRule, so that the teamContacts snapshot
            // is taken before this contact is counted.
            if (bVelocityListener)
            {
                CheckFurtherPlayerBallCollisionForVelocityListener(collision);
            } else
            {
                CheckFirstPlayerBallCollisionForVelocityListener(collision);
            }

            // Start a balancing check only if none is running.
            if (ballBalancationFixIterator == 0)
            {
                CheckIfBallBalancation(collision.collider.gameObject);
            }

            AddGravity(true);
            CheckImpactSpeedLimit();
            PlayByMaximumHitsPerSideRule(collision);
        }

        if (collision.collider.tag == "Ground")
        {
            // The event receives the count before this touch is added, so the first ground touch
            // reports 0.
            ballEvents.WhenBallGroundCollission(onGroundImpacts);
            IgnoreCollissionWithAllPlayers(true);
            onGroundImpacts++;
        }
    }

    /// <summary>
    /// A contact by the same team as last time adds one to teamContacts. A contact by a new team
    /// re-enables collisions for the previous team and restarts the count at 1. At 3, the ball
    /// stops colliding with every player of the current team until the other team touches it or the
    /// ball is reset. Example: team 1 touches three times in a row, teamContacts reaches 3, and
    /// team 1 is ignored. Right after a reset lastPlayingTeamId is 0, so the first touch takes the
    /// new-team branch.
    /// </summary>
    void PlayByMaximumHitsPerSideRule(Collision2D collision)
    {
        currentPlayingTeamId = collision.collider.gameObject.GetComponent<PlayerData>().TEAM.ID;

        if (lastPlayingTeamId == currentPlayingTeamId)
        {
            teamContacts++;
            ballEvents.WhenPlayerBallCollission();
        } else
        {
            IgnoreCollissionWithTeam(false, lastPlayingTeamId);

            teamContacts = 1;
            ballEvents.WhenPlayerBallCollission();
        }
           

        if (teamContacts >= 3)
        {
            IgnoreCollissionWithTeam(true, currentPlayingTeamId);
        }

        lastPlayingTeamId = currentPlayingTeamId;
    }

    /// <summary>
    /// Serves the ball again after the ground-touch limit by clearing state and turning gravity
    /// off; the countdown coroutine restores gravity ten seconds later. The ball moves to the
    /// opposite half from where it landed, and at exactly x 0 it stays where it is. BeforeResetBall
    /// and AfterResetBall fire even when resets are disallowed.
    /// </summary>
    void ResetBall()
    {
        ballEvents.BeforeResetBall();

        if (bAreBallResetsAllowed)
        {
            teamContacts = 0;
            lastPlayingTeamId = 0;
            AddGravity(false);

            playTheBallCoroutine = StartCoroutine(StartPlayTheBallCoroutine());

            rb.velocity = Vector2.zero;
            rb.freezeRotation = true;

            if (rb.transform.position.x > 0)
            {
                rb.transform.position = leftSideBallPosition;
            }
            else if (rb.transform.position.x < 0)
            {
                rb.transform.position = rightSideBallPosition;
            }
            
            transform.rotation = Quaternion.identity;
            rb.freezeRotation = false;

            // Undoes every player ignore set by ground touches, by falling below y 0, by the team
            // rule or by the balancing fix.
            IgnoreCollissionWithAllPlayers(false);
            
            onGroundImpacts = 0;
        }
        ballEvents.AfterResetBall();
    }

    /// <summary>
    /// Players are looked up by tag on every call, so players added later are included.
    /// </summary>
    void IgnoreCollissionWithAllPlayers(bool ignore)
    {
        foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
        {
            Physics2D.IgnoreCollision(
                GetComponent<Collider2D>(),
                player.transform.GetComponent<Collider2D>(),
                ignore
            );
        }
    }

    /// <summary>
    /// Only players whose PlayerData.TEAM.ID equals teamId are changed; a teamId that no player has
    /// changes nothing.
    /// </summary>
    void IgnoreCollissionWithTeam(bool ignore, int teamId)
    {
        foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (teamId == player.GetComponent<PlayerData>().TEAM.ID)
            {
                Physics2D.IgnoreCollision(
                    GetComponent<Collider2D>(),
                    player.transform.GetComponent<Collider2D>(),
                    ignore
                );
            }
        }
    } 

    void AddGravity(bool bGravity)
    {
        if (bGravity)
        {
            rb.gravityScale = originalGravity;
        }
        else
        {
            rb.gravityScale = noGravity;
        }
    }

    /// <summary>
    /// Damps the ball on each player touch: with the default (0.9, 0.8), a velocity of (10, 20)
    /// becomes (9, 16).
    /// </summary>
    void CheckImpactSpeedLimit()
    {
        rb.velocity = new Vector2(rb.velocity.x * impactSpeedModifier.x, rb.velocity.y * impactSpeedModifier.y);
    }

    /// <summary>
    /// Returns an x offset in [-1, 1] that is never exactly 0, drawing again whenever 0 comes up,
    /// so Tippoff never places the ball at x 0.
    /// </summary>
    Vector3 RandomStartPosition()
    {
        randomStartPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, 0);

        while(randomStartPosition.x == 0)
        {
            randomStartPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, 0);
        }
        

        return randomStartPosition;
    }

    /// <summary>
    /// Places the ball just off-centre and lets it fall. The object named Shadow, which
    /// BallShadowEffectClass creates with its renderer disabled, is shown here.
    /// </summary>
    public void Tippoff()
    {
        rb.transform.position = startPosition + RandomStartPosition();
        sr.enabled = true;
        GameObject.Find("Shadow").GetComponent<SpriteRenderer>().enabled = true;
        AddGravity(true);
        ballEvents.AfterTippoff();
    }

    /// <summary>
    /// Puts the ball back at the centre start with gravity off and no countdown. Unlike ResetBall
    /// it fires no events, and the ball waits for Tippoff.
    /// </summary>
    public void ResetBallToStart()
    {
        StopPlayTheBallCoroutine();
        teamContacts = 0;
        lastPlayingTeamId = 0;
        AddGravity(false);

        rb.velocity = Vector2.zero;
        rb.freezeRotation = true;
        rb.transform.position = startPosition;
        transform.rotation = Quaternion.identity;
        rb.freezeRotation = false;
        IgnoreCollissionWithAllPlayers(false);
        onGroundImpacts = 0;
      
    }

    /// <summary>
    /// Runs ten one-second waits. After 4 s the counter shows PLAY THE BALL, after 7, 8 and 9 s it
    /// shows 3, 2 and 1, and after 10 s it is hidden and gravity returns.
    /// </summary>
    IEnumerator StartPlayTheBallCoroutine()
    {
        for (float waitingTime = 0; waitingTime < 10; waitingTime++)
        {
            if (waitingTime == 4)
            {
                counter.text = "PLAY THE BALL";
                counter.enabled = true;
            }

            if (waitingTime == 7)
            {
                counter.text = "3";
            }

            if (waitingTime == 8)
            {
                counter.text = "2";
            }

            if (waitingTime == 9)
            {
                counter.text = "1";
            }

            yield return new WaitForSeconds(1f);
        }


        counter.enabled = false;
        AddGravity(true);
        ballEvents.AfterStartPlayTheBallCoroutine();

        yield return null;
    }

    /// <summary>
    /// Leaves the coroutine alone if none was ever started, and hides the counter whenever it is
    /// shown.
    /// </summary>
    void StopPlayTheBallCoroutine()
    {
        if (playTheBallCoroutine != null)
        {
            StopCoroutine(playTheBallCoroutine);
        }

        if (counter.enabled)
        {
            counter.enabled = false;
        }
    }

    protected Rigidbody2D getRigidbody()
    {
        return rb;
    }

    /// <summary>
    /// Boosts a weak hit, vertical more than horizontal: with the default (1.4, 1.8), a velocity of
    /// (5, 2) becomes (7, 3.6).
    /// </summary>
    public void PlayerBallInteractionNoVelocityFix()
    {
        Debug.Log("running: PlayerBallInteractionNoVelocityFix");
        rb.velocity = new Vector2(rb.velocity.x * lowVerticalVelocityMultiplicatorRate.x, rb.velocity.y * lowVerticalVelocityMultiplicatorRate.y);
    }

    /// <summary>
    /// Starts a listener when the touching player is within maxBallDistanceForVL of the ball and
    /// also within maxWallDistanceForVL of the nearest BallWall or within maxNetDistanceForVL of
    /// the Net. All of these distances are horizontal only.
    /// </summary>
    void CheckFirstPlayerBallCollisionForVelocityListener(Collision2D collision)
    {
        if (!bVelocityListener && GetPlayerToBallDistance(collision.collider.gameObject) < maxBallDistanceForVL)
        {
            if (GetNearestWallToPlayerDistance(collision.collider.gameObject) < maxWallDistanceForVL
                || GetNetToPlayerDistance(collision.collider.gameObject) < maxNetDistanceForVL)
            {
                StartVelocityListener(collision);
            }
        }
    }

    /// <summary>
    /// Runs for each player touch while a listener is active. The first such touch snapshots
    /// teamContacts before this contact is counted.
    /// </summary>
    void CheckFurtherPlayerBallCollisionForVelocityListener(Collision2D collision)
    {
        if (playerContactsAfterInitialContact == 0)
        {
            playerContactsAfterInitialContact = teamContacts;
        }

        if (loggedPlayerCollisions.Values.Last().GetInstanceID() == collision.collider.gameObject.GetInstanceID())
        {
            // another contact but with same player
            loggedPlayerCollisions.Add(Time.time, collision.collider.gameObject);
        } else
        {
            // Ended early, so its timed end must not end the next listener.
            CancelInvoke("EndVelocityListener");
            EndVelocityListener();
        }

    }

    /// <summary>
    /// Logs the first contact and schedules the listener to end 0.24 s later.
    /// </summary>
    void StartVelocityListener(Collision2D collision)
    {
        Debug.Log("running: StartVelocityListener");
        bVelocityListener = true;

        loggedPlayerCollisions.Add(Time.time, collision.collider.gameObject);
        Invoke("EndVelocityListener", 0.24f);
    }

    /// <summary>
    /// Arms the over-speed fix only when spin exceeds maxRotationSpeed and upward speed exceeds
    /// maxSpeed at the same time. The logged player must also still meet the wall-or-net distance
    /// rule used to start the listener.
    /// </summary>
    void ListenToVelocities()
    {
        if (bVelocityListener)
        {
            if (Math.Abs(rb.angularVelocity) > maxRotationSpeed && rb.velocity.y > maxSpeed)
            {
                Debug.Log("StartVelocityListener: maxSpeed & maxRotationSpeed reached!");

                if (GetPlayerToBallDistance(loggedPlayerCollisions.Values.Last()) < maxBallDistanceForVL)
                {
                    if (GetNearestWallToPlayerDistance(loggedPlayerCollisions.Values.Last()) < maxWallDistanceForVL
                        || GetNetToPlayerDistance(loggedPlayerCollisions.Values.Last()) < maxNetDistanceForVL)
                    {
                        bPlayerBallInteractionTooMuchVelocityFixActivated = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Caps spin and upward speed at 88% of their limits while armed. With the defaults 1800 and
    /// 70, spin becomes ±1584 and upward speed 61.6, while downward and horizontal speed are left
    /// alone.
    /// </summary>
    void PlayerBallInteractionTooMuchVelocityFix()
    {
        if (bPlayerBallInteractionTooMuchVelocityFixActivated)
        {
            Debug.Log("running: PlayerBallInteractionTooMuchVelocityFix");

            if (Math.Abs(rb.angularVelocity) > maxRotationSpeed)
            {
                rb.angularVelocity = rb.angularVelocity > 0 ? maxRotationSpeed * 0.88f : (maxRotationSpeed * 0.88f) * -1;
            }

            rb.velocity = rb.velocity.y > maxSpeed ? new Vector2(rb.velocity.x, maxSpeed * 0.88f) : rb.velocity;
        }
    }

    /// <summary>
    /// Makes repeat touches within one listener count once. Example: a team with no prior contacts
    /// touches (teamContacts 1, listener starts), then the same player touches again (snapshot 1,
    /// teamContacts 2); on the next step two contacts are logged, so teamContacts drops back to 1.
    /// If the repeat pushed the team to 3 while the snapshot was below 3, that team's collisions
    /// are re-enabled. This repeats every step until the listener ends, firing
    /// WhenPlayerBallCollission each time.
    /// </summary>
    void TooMuchPlayerBallContactsFix()
    {

        if (bVelocityListener && loggedPlayerCollisions.Count > 1)
        {
            Debug.Log("running: TooMuchPlayerBallContactsFix");

            if (teamContacts >= 3
                && playerContactsAfterInitialContact < 3)
            {
                IgnoreCollissionWithTeam(false, loggedPlayerCollisions.Values.Last().GetComponent<PlayerData>().TEAM.ID);
            }

            teamContacts = playerContactsAfterInitialContact;
            ballEvents.WhenPlayerBallCollission();
        }
    }

    /// <summary>
    /// Called by Invoke after 0.24 s, or directly when another player touches. It clears all
    /// listener state so the next touch can start a new listener.
    /// </summary>
    void EndVelocityListener()
    {
        bPlayerBallInteractionTooMuchVelocityFixActivated = false;
        loggedPlayerCollisions.Clear();
        playerContactsAfterInitialContact = 0;
        bVelocityListener = false;
    }

    float GetPlayerToBallDistance(GameObject player)
    {
        return Math.Abs(rb.transform.position.x - player.transform.position.x);
    }

    /// <summary>
    /// Smallest horizontal distance from the player to any BallWall; returns 0 if none exists.
    /// </summary>
    float GetNearestWallToPlayerDistance(GameObject player)
    {
        nearestPlayerToWallDistance = 0;

        foreach(GameObject ballWall in GameObject.FindGameObjectsWithTag("BallWall"))
        {
            if (nearestPlayerToWallDistance == 0)
            {
                nearestPlayerToWallDistance = Math.Abs(ballWall.transform.position.x - player.transform.position.x);
            } else
            {
                if (nearestPlayerToWallDistance > Math.Abs(ballWall.transform.position.x - player.transform.position.x))
                {
                    nearestPlayerToWallDistance = Math.Abs(ballWall.transform.position.x - player.transform.position.x);
                }
            }
        }

        return nearestPlayerToWallDistance;
    }

    float GetNetToPlayerDistance(GameObject player)
    {
        return Math.Abs(GameObject.FindGameObjectWithTag("Net").transform.position.x - player.transform.position.x);
    }

    /// <summary>
    /// Counts consecutive fixed steps in which the stored player is on the ground, within
    /// maxBallDistanceForBalancationFix horizontally and still colliding with the ball. Any step
    /// that fails these conditions stops the check. Past maxBallBalancingIterationsForFix steps
    /// (101 with the default 100), the ball is made to pass through all players.
    /// </summary>
    void CheckIfBallBalancation(GameObject player)
    {
        //player is null if not called by specific Collider2D

        if (ballBalancationFixIterator == 0 && player != null)
        {
            currentPlayer = player;
            currentPlayerClass = player.GetComponent<PlayerClass>();
        } else
        {
            player = currentPlayer;
        }

        if (currentPlayerClass.IsPlayerOnTheGround()
            && GetPlayerToBallDistance(player) < maxBallDistanceForBalancationFix
            && !Physics2D.GetIgnoreCollision(GetComponent<Collider2D>(), player.GetComponent<Collider2D>()))
        {
            ballBalancationFixIterator++;
        } else
        {
            DisableBallBalancationCheck();
        }

        
        if (ballBalancationFixIterator > maxBallBalancingIterationsForFix)
        {
            BallBalancationFix();
        }
    }

    /// <summary>
    /// Lets a ball stuck on a player drop; player collisions come back on the next reset.
    /// </summary>
    void BallBalancationFix()
    {
        Debug.Log("running: BallBalancationFix");

        IgnoreCollissionWithAllPlayers(true);
        DisableBallBalancationCheck();
    }

    void DisableBallBalancationCheck()
    {
        ballBalancationFixIterator = 0;
        currentPlayerClass = null;
    }
}
