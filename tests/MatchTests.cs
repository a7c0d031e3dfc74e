/*
 * Drives the two match scenes through joining, the opening countdown and the game clock, then
 * checks the named objects the Game base finds. Each test starts from a fresh launch, loads a
 * scene, moves time forward with Hold, Step or Run, and then checks text, components or the
 * captured sound lines.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class MatchTests : Game
{
    [Fact]
    public void TwoPlayersJoinByKeyboardSchemes()
    {
        // The control helper starts visible. After the first join it is expected at local x 475,
        // and after the second it is hidden and joining is switched off.
        Load("Blob-Multiplayer-Demo");
        var helper = Text("ControlHelper");
        Assert.True(helper.enabled);

        // Right arrow belongs to ArrowsKeyboard, which gives a blue player in team 1 on the left
        // at x −19.7. D then joins a pink player through WASDKeyboard, in team 2 on the right at x
        // 19.7.
        Hold(Key.RightArrow);
        var first = Players[0];
        Assert.Equal("ArrowsKeyboard", first.GetComponent<PlayerInput>().currentControlScheme);
        Assert.Equal("_blob_blue_0", first.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("_blob_blue-PlayerController", first.GetComponent<Animator>().runtimeAnimatorController.name);
        AssertAt(-19.7f, 0.59f, first);
        Assert.Equal(1, first.GetComponent<PlayerData>().ID);
        Assert.Equal(1, first.GetComponent<PlayerData>().TEAM.ID);
        Assert.Equal(475f, helper.transform.localPosition.x);

        Hold(Key.D);
        var second = Players[1];
        Assert.Equal("WASDKeyboard", second.GetComponent<PlayerInput>().currentControlScheme);
        Assert.Equal("_blob_pink_0", second.GetComponent<SpriteRenderer>().sprite.name);
        AssertAt(19.7f, 0.59f, second);
        Assert.Equal(2, second.GetComponent<PlayerData>().TEAM.ID);
        Assert.False(helper.enabled);
        Assert.False(Get<PlayerInputManager>("PlayerInputManager").joiningEnabled);
        Assert.Equal("GET READY", Text("Counter").text);
    }

    [Fact]
    public void GamepadJoinsOnItsSouthButton()
    {
        // The south button is already held when the scene loads, and one more Step after Load is
        // expected to make it a single Gamepad player.
        InputSystem.AddDevice<Gamepad>().buttonSouth.isPressed = true;
        Load("Blob-Multiplayer-Demo");
        Engine.Step();
        Assert.Equal("Gamepad", Assert.Single(Players).GetComponent<PlayerInput>().currentControlScheme);
    }

    [Fact]
    public void JoinedSchemeJoinsNobodyNew()
    {
        Load("Blob-Multiplayer-Demo");
        Hold(Key.RightArrow);
        // Up arrow belongs to the ArrowsKeyboard scheme that the right arrow has already joined
        // with, so it must not add a player.
        Hold(Key.UpArrow);
        Assert.Single(Players);
    }

    [Fact]
    public void CountdownTipsOffTheBallAndStartsTheClock()
    {
        Join();
        // Spans add up from the join: GET READY to 1.9 s, IN at 2.1 s, 3 at 2.5 s, 2 at 3.5 s and
        // 1 at 4.5 s. The second that follows reaches 5.5 s, the same time Play waits.
        AssertCounter((1.9f, "GET READY"), (0.2f, "IN"), (0.4f, "3"), (1, "2"), (1, "1"));
        output.GetStringBuilder().Clear();
        Engine.Run(1);

        Assert.False(Text("Counter").enabled);
        var ball = Find("Ball");
        Assert.InRange(ball.transform.position.x, -1f, 1f);
        Assert.Equal(32f, ball.transform.position.y);
        Assert.True(ball.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Get<SpriteRenderer>("Shadow").enabled);
        Assert.Equal(1f, ball.GetComponent<Rigidbody2D>().gravityScale);
        Assert.Equal(1, Count("[sound] referee-whistle-blow"));
        Engine.Run(0.5f);
        Assert.Equal("01:29", Text("GameClock").text);
    }

    [Fact]
    public void SingleplayerPutsThePlayerInTeamOneAndCountsDownAtOnce()
    {
        Load("Blob-Singleplayer-Demo");
        var data = Get<PlayerData>("Player");
        Assert.Equal(1, data.ID);
        Assert.Equal(1, data.TEAM.ID);
        Assert.Equal("GET READY", Text("Counter").text);
    }

    [Fact]
    public void ClockCountsWhileStartedUntilTimeIsUp()
    {
        var players = Join();
        var clock = Text("GameClock");
        // The clock holds at 01:30 until the first touch. Half a second later it reads 01:29, and
        // it stays there for two seconds after the ball hits the ground.
        Engine.Run(1);
        Assert.Equal("01:30", clock.text);
        Engine.Collide(players[0], Find("Ball"));
        Engine.Run(0.5f);
        Assert.Equal("01:29", clock.text);
        Engine.Collide(Find("Ball"), Find("Ground"));
        Engine.Run(2);
        Assert.Equal("01:29", clock.text);

        Engine.Run(42.5f);
        Assert.Matches("^[1-5][0-9]:[0-9]{2}$", clock.text);
        Assert.Equal(Color.white, clock.color);
        Engine.Run(45);
        Assert.Equal(Color.red, clock.color);
        Engine.Run(10);
        Assert.Equal("00:00", clock.text);
        Assert.True(Get<GameManagerClass>("GameManager").getTimeIsUp());

        // ResetTimer restores 01:30 in white but does not start the clock, so StartTimer is needed
        // before it counts down to 01:29.
        var timer = Get<TimerClass>("GameClock");
        timer.ResetTimer();
        Assert.Equal("01:30", clock.text);
        Assert.Equal(Color.white, clock.color);
        timer.StartTimer();
        Engine.Run(0.5f);
        Assert.Equal("01:29", clock.text);
    }

    [Fact]
    public void ClockFallsBackToFiveMinutesOnAnUnreadableCountdown()
    {
        Load("Blob-Multiplayer-Demo");
        var timer = Get<TimerClass>("GameClock");
        Scenes.Set(timer, "countdown", "2:3x");
        timer.enabled = true;
        Engine.Step();
        Assert.Equal("05:00", Text("GameClock").text);
    }

    [Fact]
    public void ContinuousModeCallsBackEachFrameAfterZero()
    {
        Load("Blob-Multiplayer-Demo");
        var timer = Get<TimerClass>("GameClock");
        Scenes.Set(timer, "countdown", "00:01");
        int calls = 0;
        // With continuous mode on, the callback starts once the one-second countdown reaches zero
        // and then runs once per frame, so ten Steps add exactly ten calls.
        timer.SetCallbackForAfterTimeIsUp(() => calls++);
        timer.RunCallBackContinuously(true);
        timer.enabled = true;
        timer.StartTimer();
        Engine.Run(1.1f);
        int atZero = calls;
        Assert.True(atZero > 0);
        Engine.Step(10);
        Assert.Equal(atZero + 10, calls);
    }
}
