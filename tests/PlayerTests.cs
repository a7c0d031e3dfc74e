/*
 * Exercises player control: the on-screen joystick and jump button on a phone, Move and Jump
 * messages scaled by the stored sensitivity and dead zone, landing states, ball hits, the shadows
 * and ghost that follow objects, and what the agent observes. Movement expectations are multiples
 * of 22.67, the horizontal speed the tests expect at full input.
 */
using Unity.MLAgents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : Game
{
    static int State(GameObject o) => o.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash;

    static PointerEventData Finger(float x, float y) => new PointerEventData { position = new Vector2(x, y) };

    /// <summary>
    /// An Android platform with a touchscreen is the setup in which the singleplayer scene is
    /// expected to show its virtual controls.
    /// </summary>
    static void OnAPhone()
    {
        Application.platform = RuntimePlatform.Android;
        InputSystem.AddDevice<Touchscreen>();
        Load("Blob-Singleplayer-Demo");
    }

    [Fact]
    public void JoystickGivesTheHandlesOffsetOutsideTheDeadZone()
    {
        PlayerPrefs.SetFloat("xAxisDeadZone", 0.2f);
        OnAPhone();
        var joystick = Get<CustomJoystick>("VirtualJoystick");
        var handle = Find("VirtualJoystickHandle");

        // The handle rests at x −700 with a reach of 100. A press at −650 gives 0.5; a drag to
        // −450 is clamped to 1 and stops the handle at −600; at −690 the value is 0.1, inside the
        // 0.2 dead zone, so it reads 0.
        joystick.OnPointerDown(Finger(-650, -300));
        Assert.Equal(0.5f, joystick.Horizontal, 3);
        joystick.OnDrag(Finger(-450, -250));
        Assert.Equal(1f, joystick.Horizontal, 3);
        AssertAt(-600, -300, handle);
        joystick.OnDrag(Finger(-690, -300));
        Assert.Equal(0f, joystick.Horizontal);

        // Releasing after a drag to −620 sets Horizontal back to 0 and returns the handle to −700.
        joystick.OnDrag(Finger(-620, -300));
        joystick.OnPointerUp(Finger(-620, -300));
        Assert.Equal(0f, joystick.Horizontal);
        AssertAt(-700, -300, handle);
    }

    [Fact]
    public void MoveAppliesTheSensitivityOnceAndJumpRisesWhileHeld()
    {
        PlayerPrefs.SetFloat("xAxisDeadZone", 0.2f);
        var player = Join()[0];
        var body = player.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(0, 5);
        Send(player, "onMove", 0.5f);
        Engine.Step();
        // With no sensitivity stored, an input of 0.5 gives half speed. After 1.5 is stored the
        // speed is 0.75 × 22.67 and stays there over three more frames, so the factor is applied
        // once and does not grow each frame.
        Assert.Equal(0.5f * 22.67f, body.velocity.x, 3);
        PlayerPrefs.SetFloat("xAxisSensitivity", 1.5f);
        Engine.Step(3);
        Assert.Equal(0.75f * 22.67f, body.velocity.x, 3);
        Assert.Equal(5f, body.velocity.y);

        Engine.Collide(player, Find("Ground"));
        Engine.Run(0.2f);
        Assert.Equal(Animator.StringToHash("Player_run"), State(player));
        Assert.Equal(Animator.StringToHash("Shadow_run"), State(player.transform.GetChild(0).gameObject));

        // A held jump is rising at 35 to 45 after 0.2 s and has slowed by at least 5 at 0.4 s.
        // After release, the vertical velocity is expected to stay at the value it had when
        // released.
        Send(player, "onJump", 1);
        Engine.Run(0.2f);
        float rising = body.velocity.y;
        Assert.InRange(rising, 35f, 45f);
        Engine.Run(0.2f);
        Assert.InRange(body.velocity.y, 20f, rising - 5);
        Send(player, "onJump", 0);
        float released = body.velocity.y;
        Engine.Run(0.2f);
        Assert.Equal(released, body.velocity.y);

        Engine.Collide(player, Find("LeftBallWall"));
        Assert.False(Engine.Collide(player, Find("LeftBallWall")));
        Send(player, "onMove", 0);
        body.velocity = new Vector2(0, 0);
        var ball = Get<Rigidbody2D>("Ball");
        // With the player at rest, a ball moving at (10, 10) is expected to leave at 10 × 1.4 ×
        // 0.9 = 12.6 and 10 × 1.8 × 0.8 = 14.4.
        ball.velocity = new Vector2(10, 10);
        Engine.Collide(player, ball.gameObject);
        Assert.Equal(10 * 1.4f * 0.9f, ball.velocity.x, 3);
        Assert.Equal(10 * 1.8f * 0.8f, ball.velocity.y, 3);
    }

    [Fact]
    public void ValueInsideTheDeadZoneGivesNoMovement()
    {
        PlayerPrefs.SetFloat("xAxisSensitivity", 1.5f);
        PlayerPrefs.SetFloat("xAxisDeadZone", 0.2f);
        var player = Join()[0];
        // 0.1 is inside the 0.2 dead zone, so the player stays still even with sensitivity 1.5.
        Send(player, "onMove", 0.1f);
        Engine.Step();
        Assert.Equal(0f, player.GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void HighJumpLandsHardAndWaitsLongerThanASoftOne()
    {
        var player = Join()[0];
        var body = player.GetComponent<Rigidbody2D>();
        Engine.Collide(player, Find("Ground"));
        Assert.Equal(Animator.StringToHash("Player_soft_landing"), State(player));
        Engine.Run(0.2f);

        // Contact from y 20 plays the hard-landing state, and a jump pressed then stays at zero
        // vertical speed for 0.3 s before rising above 40.
        player.transform.position = new Vector3(-19.7f, 20, 0);
        Engine.Step();
        Engine.Collide(player, Find("Ground"));
        Assert.Equal(Animator.StringToHash("Player_hard_landing"), State(player));
        Send(player, "onJump", 1);
        Engine.Run(0.3f);
        Assert.Equal(0f, body.velocity.y);
        Engine.Run(0.1f);
        Assert.True(body.velocity.y > 40);
        // The held jump's boost ends after 0.75 s.
        Engine.Run(1);
        Assert.InRange(body.velocity.y, 1f, 10f);
    }

    [Fact]
    public void PhoneControlsMoveTintAndJumpThePlayer()
    {
        OnAPhone();
        var joystick = Find("VirtualJoystick");
        var handle = Find("VirtualJoystickHandle");
        Assert.True(joystick.activeInHierarchy);
        Assert.True(Find("VirtualJumpButton").activeInHierarchy);
        var body = Get<Rigidbody2D>("Player");

        // A press 100 to the right of the rest point gives full input and the pressed tint on both
        // images. Release restores half-transparent white on the base and white on the handle.
        joystick.GetComponent<CustomJoystick>().OnPointerDown(Finger(-600, -300));
        Engine.Step();
        Assert.Equal(22.67f, body.velocity.x, 3);
        Color tint = new Color32(203, 150, 98, 67);
        Assert.Equal(tint, joystick.GetComponent<Image>().color);
        Assert.Equal(tint, handle.GetComponent<Image>().color);

        joystick.GetComponent<CustomJoystick>().OnPointerUp(Finger(-600, -300));
        Engine.Step();
        Assert.Equal(0f, body.velocity.x);
        Assert.Equal(new Color(1f, 1f, 1f, 0.5f), joystick.GetComponent<Image>().color);
        Assert.Equal(Color.white, handle.GetComponent<Image>().color);

        Engine.Collide(Find("Player"), Find("Ground"));
        Engine.Run(0.2f);
        Get<EventTrigger>("VirtualJumpButton").OnPointerDown(Finger(700, -300));
        Engine.Step();
        Assert.True(body.velocity.y > 40);
    }

    [Fact]
    public void ControlsAreHiddenOnADesktopAndMoveDrivesThePlayer()
    {
        Load("Blob-Singleplayer-Demo");
        Assert.False(Find("VirtualJoystick").activeInHierarchy);
        Assert.False(Find("VirtualJumpButton").activeInHierarchy);
        Send(Find("Player"), "onMove", 1);
        Engine.Step();
        Assert.Equal(22.67f, Get<Rigidbody2D>("Player").velocity.x, 3);
    }

    [Fact]
    public void ShadowsFollowTheirOwnersAndTheGhostShowsAboveTheScreen()
    {
        Load("Blob-Singleplayer-Demo");
        var ball = Find("Ball");
        // With the ball at y 45 the ghost shows at (10, 33) in its tint; at y 20 its alpha drops
        // to 0.
        ball.transform.position = new Vector3(10, 45, 0);
        Find("Player").transform.position = new Vector3(0, 9, 0);
        Engine.Step();
        AssertAt(26.52f, 7.6f, Find("Shadow"));
        AssertAt(4.15f, 2.18f, Find("PlayerShadow"));
        var ghost = Find("Ghost");
        AssertAt(10, 33, ghost);
        Assert.Equal(new Color32(112, 214, 214, 125), (Color32)ghost.GetComponent<SpriteRenderer>().color);

        ball.transform.position = new Vector3(10, 20, 0);
        Engine.Step();
        Assert.Equal(0, ((Color32)ghost.GetComponent<SpriteRenderer>().color).a);
    }

    [Fact]
    public void AgentObservesTheBallsVelocityThenPosition()
    {
        Load("Blob-Singleplayer-Demo");
        var ball = Find("Ball");
        ball.transform.position = new Vector3(3, 20, 0);
        ball.GetComponent<Rigidbody2D>().velocity = new Vector2(4, -5);
        Engine.Step();
        // The observations start with the ball's velocity and then its position, both set just
        // before the step.
        Assert.Equal(new[] { 4f, -5f, 3f, 20f, 0f }, Get<Agent>("PlayerAI").GetObservations());
    }
}
