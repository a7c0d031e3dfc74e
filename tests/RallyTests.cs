/*
 * Plays rallies in the multiplayer scene: the three-touch limit, the speed and spin caps, who wins
 * the serve or a point when the ball lands, and how the match ends and restarts once the clock has
 * run out. Land places the ball and reports its four ground contacts, and Play has already joined
 * both players and waited through the opening countdown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RallyTests : Game
{
    /// <summary>Time runs out, a level rally plays on, and the next one ends the match.</summary>
    static GameObject[] EndTheMatch()
    {
        // After 91 s the 01:30 clock has run out. The first landing at x 10 leaves the score
        // level, and the touch with a second landing there makes it uneven, which ends the match.
        var players = Play();
        Engine.Run(91);
        Land(10);
        Engine.Collide(players[0], Find("Ball"));
        Land(10);
        return players;
    }

    [Fact]
    public void TeamPassesThroughAfterThreeTouchesAndTheBallIsServedAgainAfterItsFourthLanding()
    {
        var players = Play();
        var ball = Find("Ball");
        var body = ball.GetComponent<Rigidbody2D>();
        players[0].GetComponent<Rigidbody2D>().velocity = new Vector2(0, 5);
        body.velocity = new Vector2(10, 20);
        // Each of the three touches is accepted and changes (10, 20) to 10 × 0.9³ = 7.29 and 20 ×
        // 0.8³ = 10.24. A fourth touch passes through.
        for (int touch = 0; touch < 3; touch++)
        {
            Assert.True(Engine.Collide(players[0], ball));
        }
        Assert.Equal(7.29f, body.velocity.x, 3);
        Assert.Equal(10.24f, body.velocity.y, 3);
        Assert.Equal(3, Count("[sound] volleyball-hit"));
        Assert.False(Engine.Collide(players[0], ball));

        body.angularVelocity = 500;
        // After landing, the ball waits above the first player at (−19.7, 10.5) with gravity and
        // spin at zero until the serve countdown ends.
        Land(10);
        AssertAt(-19.7f, 10.5f, ball);
        Assert.Equal(0f, body.gravityScale);
        Assert.Equal(0f, body.angularVelocity);
        AssertCounter((4.1f, "PLAY THE BALL"), (3, "3"), (1, "2"), (1, "1"));
        Engine.Run(1);
        Assert.False(Text("Counter").enabled);
        Assert.Equal(1f, body.gravityScale);
    }

    [Fact]
    public void OtherTeamsTouchLetsTheFirstTeamBack()
    {
        var players = Play();
        var ball = Find("Ball");
        // These three touches use up team 1's allowance, and one touch by the other team lets team
        // 1 touch again.
        for (int touch = 0; touch < 3; touch++)
        {
            Engine.Collide(players[0], ball);
        }
        Assert.True(Engine.Collide(players[1], ball));
        Assert.True(Engine.Collide(players[0], ball));
    }

    [Fact]
    public void SpeedAndSpinAreCappedKeepingDirectionAndSign()
    {
        Load("Blob-Multiplayer-Demo");
        var body = Get<Rigidbody2D>("Ball");
        // A speed of about 78.1 is cut to 70 with the x:y ratio of 1.2 kept, and a spin of −2500
        // is limited to −1800 with its sign kept.
        body.velocity = new Vector2(60, 50);
        body.angularVelocity = -2500;
        Engine.Step();
        Assert.Equal(70f, body.velocity.magnitude, 3);
        Assert.Equal(1.2f, body.velocity.x / body.velocity.y, 3);
        Assert.Equal(-1800f, body.angularVelocity);
    }

    [Fact]
    public void RalliesWinTheServeThenPoints()
    {
        var players = Play();
        var points = Text("Points");
        var winner = Text("Winner");
        float middle = winner.transform.position.x;
        output.GetStringBuilder().Clear();

        // A landing at x 10 wins the serve, not a point, for the left side: the whistle sounds, 0
        // : 0 shows for about 3 s, and the label moves 37 left of centre. A second landing at x 10
        // scores 1 : 0, and one at −10 takes the serve back without a point.
        Land(10);
        Assert.Equal(1, Count("[sound] referee-whistle-blow"));
        Assert.True(points.enabled);
        Assert.Equal("0 : 0", points.text);
        Assert.Equal(middle - 37, winner.transform.position.x);
        Engine.Run(3.1f);
        Assert.False(points.enabled);

        Land(10);
        Assert.Equal("1 : 0", points.text);
        Land(-10);
        Assert.Equal("1 : 0", points.text);
        Assert.Equal(middle + 37, winner.transform.position.x);

        // The next touch makes the floating ball fall and hides the score 0.24 s later.
        Engine.Collide(players[1], Find("Ball"));
        Assert.Equal(1f, Get<Rigidbody2D>("Ball").gravityScale);
        Engine.Run(0.2f);
        Assert.True(points.enabled);
        Engine.Run(0.1f);
        Assert.False(points.enabled);
    }

    [Fact]
    public void LandingOnTheMiddleLineScoresForNobody()
    {
        Play();
        // x 0 is the middle line, so neither team becomes the active winner and no score is shown.
        Land(0);
        var stats = Get<GameStatistics>("GameManager");
        Assert.False(stats.getTeam(1).hasActiveWinner());
        Assert.False(stats.getTeam(2).hasActiveWinner());
        Assert.False(Text("Points").enabled);
    }

    [Fact]
    public void MatchEndsOnTheFirstUnevenRallyAfterTimeIsUp()
    {
        var players = Play();
        Engine.Run(91);
        // With time up, a landing from a level score only wins the serve, so no double whistle
        // sounds and the ball is set up for a serve.
        Land(10);
        Assert.Equal(0, Count("[sound] referee-double-whistle-blow"));
        AssertAt(-19.7f, 10.5f, Find("Ball"));

        Engine.Collide(players[0], Find("Ball"));
        Land(10);
        Assert.Equal(1, Count("[sound] referee-double-whistle-blow"));
        Assert.True(Text("Points").enabled);
        Assert.Equal("1 : 0", Text("Points").text);
        // After the deciding landing the ball stays where it fell, at (10, 0), and is not set up
        // for another serve.
        Engine.Step();
        AssertAt(10, 0, Find("Ball"));

        Engine.Run(8);
        Assert.Equal("GAME HAS ENDED", Text("Counter").text);
        Assert.True(Text("Counter").enabled);
        Assert.True(Get<Image>("DemoReloadButton").enabled);
    }

    [Fact]
    public void ReloadStartsTheMatchAgainAndQuitOpensTheMenu()
    {
        var players = EndTheMatch();
        // The player is moved away from its start so the reload can be seen putting it back at
        // (−19.7, 0.59).
        players[0].transform.position = new Vector3(-5, 3, 0);
        Find("DemoMenu").SendMessage("ReloadGame");
        Assert.Equal("01:30", Text("GameClock").text);
        AssertAt(-19.7f, 0.59f, players[0]);
        AssertAt(0, 32, Find("Ball"));
        Assert.Equal(0, Get<GameStatistics>("GameManager").getTeam(1).getPoints());
        Assert.False(Get<Image>("DemoReloadButton").enabled);
        Assert.Equal("GET READY", Text("Counter").text);

        Find("DemoMenu").SendMessage("QuitGame");
        Engine.Step();
        Assert.Equal("Menu-Demo", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ReloadBeforeTheEndChangesNothing()
    {
        Play();
        // After one landing the match is still running, so ReloadGame must leave the clock, the
        // serve winner and the waiting ball as they are.
        Land(10);
        string clock = Text("GameClock").text;
        Find("DemoMenu").SendMessage("ReloadGame");
        Assert.Equal(clock, Text("GameClock").text);
        Assert.True(Get<GameStatistics>("GameManager").getTeam(1).hasActiveWinner());
        AssertAt(-19.7f, 10.5f, Find("Ball"));
        Assert.False(Text("Counter").enabled);
    }
}
