using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * Class of the player that is implemented in the game
*/
public class PlayerClass : MonoBehaviour
{
    /// <summary>
    /// Given as a Color32, so the components are 0 to 255 and the tint stays translucent.
    /// </summary>
    [field: SerializeField]
    Color onVJoyMovementColor = new Color32(203, 150, 98, 67);

    [field: SerializeField]
    float speed = 22.67f;

    [field: SerializeField]
    float jumpForce = 50f;

    /// <summary>
    /// Units of jump force removed per second while the jump is held; at 60 per second over the
    /// 0.75 second jumpTime, a 50 jump force drops by 45.
    /// </summary>
    [field: SerializeField]
    float jumpForceReductionFactor = 60f;

    [field: SerializeField]
    float jumpTime = .75f;

    /// <summary>
    /// Divides the soft landing clip length, so a clip of 0.5 seconds ends the landing lock after
    /// 0.5 / 3 seconds.
    /// </summary>
    [field: SerializeField]
    float softLandingSpeed = 3f;

    [field: SerializeField]
    float hardLandingSpeed = 2f;

    string currentState;
    string currentShadowState;
    float jumpTimeCounter;
    /// <summary>
    /// Jump force for the current jump; refilled from jumpForce only on touching "Ground", so it
    /// starts at zero until the first ground contact.
    /// </summary>
    float currentJumpForce;
    /// <summary>
    /// Highest y reached since the last hard landing; it is reset only when a hard landing fires,
    /// never after a soft one.
    /// </summary>
    float maxReachedJumpHeight;
    bool bIsOnGround;
    bool bIsJumping;
    /// <summary>
    /// True from touching down until LandingComplete runs; while set, no new jump starts and idle
    /// or run animations are not played.
    /// </summary>
    bool bIsLanding;

    bool bVirtualJumpButtonIsPressed;

    Rigidbody2D rb;
    Animator animator;
    Animator shadow_animator;
    Hashtable animationClips;
    /// <summary>
    /// Chosen once in Awake so per-frame code never re-checks the platform; the bool results are
    /// never read.
    /// </summary>
    Func<bool> playerJumping;
    Func<bool> playerMoving;

    float movementInput;
    float lastMovementInput;
    float jumpInput;
    float inputAccelerationMinDeadZone;
    InputActionPhase jumpPhase;

    CustomJoystick virtualJoystickClass;
    Color onVJoyNonMovementColor;
    Color onVJoyHandleNonMovementColor;

    [SerializeField]
    GameObject virtualJoystick;

    [SerializeField]
    GameObject virtualJoystickHandle;

    /**
     * The animation of a blob is creating with one animator and 2 animation states per state (immediatley pressed or shadow animation)
     * Correct naming is important for animation states
    */
    const string PLAYER_IDLE = "Player_idle";
    const string PLAYER_RUN = "Player_run";
    const string PLAYER_JUMP = "Player_jump";
    const string PLAYER_SOFT_LANDING = "Player_soft_landing";
    const string PLAYER_HARD_LANDING = "Player_hard_landing";

    const string SHADOW_IDLE = "Shadow_idle";
    const string SHADOW_RUN = "Shadow_run";
    const string SHADOW_JUMP = "Shadow_jump";
    const string SHADOW_SOFT_LANDING = "Shadow_soft_landing";
    const string SHADOW_HARD_LANDING = "Shadow_hard_landing";

    /// <summary>
    /// Clip names must match the clip asset names exactly, since they are looked up in the
    /// animationClips table filled from the controller.
    /// </summary>
    const string ANIMATION_RUN = "blob_run (1,2,3,2,1)";
    const string ANIMATION_SOFT_LANDING = "blob_soft_landing (0,1,2,3,2,1)";
    const string ANIMATION_HARD_LANDING = "blob_hard_landing (0,1,2,3,4,4,3,2,1)";


    /** Callback function for input event OnMove() (see Unity Input Action pattern for more information) */
    public void onMove(InputAction.CallbackContext callback)
    {
        movementInput = callback.ReadValue<float>();
    }

    /** Callback function for input event OnJump() (see Unity Input Action pattern for more information) */
    public void onJump(InputAction.CallbackContext callback)
    {
        jumpInput = callback.ReadValue<float>();
        jumpPhase = callback.phase;
    }

    /** Callback function for onPointerDown event on a virtual button (see Unity's EventTrigger component) */
    public void onVirtualJumpPressed(BaseEventData callback)
    {
        bVirtualJumpButtonIsPressed = true;
    }

    /** Callback function for onPointerUp event (see Unity's EventTrigger component) */
    public void onVirtualJumpReleased(BaseEventData callback)
    {
        bVirtualJumpButtonIsPressed = false;
    }

    /// <summary>
    /// Exposes whether the last ground contact has not yet been followed by a jump.
    /// </summary>
    public bool IsPlayerOnTheGround()
    {
        return bIsOnGround;
    }

    /** 
    Setup animation clips, cache animator objects and define if the virtual joystick and virtual buttons should be used.
    Virtual controls will only be available (used) when the the device that's running the game is a tablet or phone. 
    */
    private void Awake()
    {
        animationClips = new Hashtable();
        // Read once here; later changes to the preference affect keyboard and gamepad movement
        // only after the scene reloads.
        inputAccelerationMinDeadZone = PlayerPrefs.GetFloat("xAxisDeadZone");

        playerJumping = DefaultJump;
        playerMoving = DefaultMoving;

        // Virtual controls are only considered in this scene, and only on a phone with a
        // touchscreen and no gamepad; every other case hides them.
        if (SceneManager.GetActiveScene().name == "Blob-Singleplayer-Demo")
        {
            if (Application.platform.Equals(RuntimePlatform.IPhonePlayer) || Application.platform.Equals(RuntimePlatform.Android))
            {
                if (Touchscreen.current != null && Gamepad.current == null)
                {
                    EnableVirtualControls(true);
                }
                else
                {
                    EnableVirtualControls(false);
                }
            }
            else
            {
                EnableVirtualControls(false);
            }
            
        }
        else
        {
            EnableVirtualControls(false);
        }
        
        rb = GetComponent<Rigidbody2D>();

        animator = GetComponent<Animator>();
        // The shadow animator must sit on the first child, so the child order in the prefab
        // matters.
        shadow_animator = transform.GetChild(0).GetComponent<Animator>();

        foreach (var clip in animator.runtimeAnimatorController.animationClips)
        {
            // Hashtable.Add throws on a duplicate key, so two clips with the same name in the
            // controller stop Awake here.
            animationClips.Add(clip.name, clip);
        }
    }

    void Start()
    {
        bIsJumping = false;
        bIsLanding = false;
        movementInput = 0f;
    }

    void FixedUpdate()
    {
        // Movement writes rigidbody velocity, so it runs on the physics step; jumping reads input
        // and runs per frame.
        playerMoving();
    }

    private void Update()
    {
        playerJumping();
    }

    /** Method for moving the character including all necessary collision related checks */
    private bool DefaultMoving()
    {
        // Only partial axis values go through the dead zone; full values of -1, 0 and 1 pass
        // unchanged. The input itself is kept, so each step applies it once to the given value.
        float movement = movementInput;
        if(movement != 0 && movement > -1f && movement < 1f)
        {
            movement = CalculatingDeadZoneValue(movement);         
        }

        // Vertical velocity is kept so horizontal input never cancels a jump or fall.
        rb.velocity = new Vector2(movement * speed, rb.velocity.y);

        if (bIsOnGround && !bIsLanding)
        {
            if (movement == 0)
            {
                ChangeAnimationState(animator, PLAYER_IDLE);
                ChangeAnimationState(shadow_animator, SHADOW_IDLE);
            }
            else
            {
                ChangeAnimationState(animator, PLAYER_RUN);
                ChangeAnimationState(shadow_animator, SHADOW_RUN);
            }
        }
        return true;
    }

    private bool VirtualJoystickMoving()
    {
        // Setting the horizontal variable because "Horizontal" is just a property and can't be assigned directly
        movementInput = virtualJoystickClass.Horizontal;

        // Switch control button color and handle color when moving begins
        if (movementInput != 0)
        {
            virtualJoystick.GetComponent<Image>().color = onVJoyMovementColor;
            virtualJoystickHandle.GetComponent<Image>().color = onVJoyMovementColor;
        }
        else
        {
            // Set back color back to normal
            virtualJoystick.GetComponent<Image>().color = onVJoyNonMovementColor;
            virtualJoystickHandle.GetComponent<Image>().color = onVJoyHandleNonMovementColor;
        }

        rb.velocity = new Vector2(movementInput * speed, rb.velocity.y);

        if (bIsOnGround && !bIsLanding)
        {
            if (movementInput == 0)
            {
                ChangeAnimationState(animator, PLAYER_IDLE);
                ChangeAnimationState(shadow_animator, SHADOW_IDLE);
            }
            else
            {
                ChangeAnimationState(animator, PLAYER_RUN);
                ChangeAnimationState(shadow_animator, SHADOW_RUN);
            }
        }

        // Stores the previous input; nothing in this class reads it back.
        lastMovementInput = movementInput;
        return true;
    }

    /** Method for jumping with the keyboard including all necessary collision related checks */
    private bool DefaultJump()
    {
        // Records the peak height every frame so the next ground contact can choose a hard or soft
        // landing.
        maxReachedJumpHeight = rb.transform.position.y > maxReachedJumpHeight ? rb.transform.position.y : maxReachedJumpHeight;

        // Starting the jump requires ground contact and a finished landing, so holding jump after
        // touching down waits until the landing animation ends.
        if (bIsOnGround && !bIsLanding && jumpInput > 0)
        {
            InitialJump();
        }

        if (bIsJumping && jumpPhase == InputActionPhase.Performed)
        {
            ContinuousJump();
        }

        // Releasing jump ends the boost early, giving a shorter jump.
        if (bIsJumping && jumpPhase == InputActionPhase.Canceled)
        {
            bIsJumping = false;
        }
        return true;
    }

    /** Method for jumping with a virtual button including all necessary collision related checks */
    private bool VirtualButtonJump()
    {
        maxReachedJumpHeight = rb.transform.position.y > maxReachedJumpHeight ? rb.transform.position.y : maxReachedJumpHeight;

        if (bIsOnGround && !bIsLanding && bVirtualJumpButtonIsPressed)
        {
            InitialJump();
        }

        if (bIsJumping && bVirtualJumpButtonIsPressed)
        {
            ContinuousJump();
        }

        if (bIsJumping && !bVirtualJumpButtonIsPressed)
        {
            bIsJumping = false;
        }
        return true;
    }

    private void InitialJump()
    {
        bIsJumping = true;
        jumpTimeCounter = jumpTime;

        ChangeAnimationState(animator, PLAYER_JUMP);
        ChangeAnimationState(shadow_animator, SHADOW_JUMP);

        // Replaces velocity, so any horizontal speed is zeroed until the next FixedUpdate sets it
        // again.
        rb.velocity = Vector2.up * currentJumpForce;
        bIsOnGround = false;
    }

    private void ContinuousJump()
    {
        bIsOnGround = false;

        // While time remains, upward velocity is reapplied each frame with a force that shrinks
        // over time; at zero the boost stops and gravity takes over.
        if (jumpTimeCounter > 0)
        {
            PlayRunAnimationWhileJumpingFix();

            rb.velocity = Vector2.up * currentJumpForce;
            jumpTimeCounter -= Time.deltaTime;
            // currentJumpForce keeps shrinking over consecutive jumps until the next ground contact
            // refills it.
            currentJumpForce -= Time.deltaTime * jumpForceReductionFactor;
        }
        else
        {
            bIsJumping = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Deals with (soft)landing after jump
        if (collision.collider.tag == "Ground")
        {
            bIsJumping = false;
            bIsOnGround = true;
            // Refill jump force here so every jump starts from the full value.
            currentJumpForce = jumpForce;

            // For unknown reason, the blob/ball is sometimes "sticking" to the ground after landing, even if the velocity is != 0
            // A possible Unity bug?
            // This forces the ball to "Bounce" after each collision with the ground and completely fixes the sticky collision issue
            Physics2D.bounceThreshold = -1;

            // Check if player already landed on the ground  
            // If maximum jump height was reached, a hard landing event "hard_landing" will be played instead of "soft_landing"
            // "soft_landing" for <  18
            // "hard_landing" for >= 18
            if (!bIsLanding)
            {
                // Heights are world y positions; 18 is the threshold between soft and hard
                // landings.
                if (maxReachedJumpHeight >= 18f)
                {
                    // Reset max jump height for next jump event
                    maxReachedJumpHeight = 0f;

                    // Start hard landing animation
                    AnimationClip hardLandingClip = (AnimationClip)animationClips[ANIMATION_HARD_LANDING];
                    bIsLanding = true;

                    ChangeAnimationState(animator, PLAYER_HARD_LANDING);
                    ChangeAnimationState(shadow_animator, SHADOW_HARD_LANDING);

                    // The "LandingComplete" function is called after an amount of time that equals the playing time of the hard landing animation
                    Invoke("LandingComplete", hardLandingClip.length / hardLandingSpeed);
                }
                else
                {
                    // Start soft landing animation
                    AnimationClip softLandingClip = (AnimationClip)animationClips[ANIMATION_SOFT_LANDING];
                    bIsLanding = true;

                    ChangeAnimationState(animator, PLAYER_SOFT_LANDING);
                    ChangeAnimationState(shadow_animator, SHADOW_SOFT_LANDING);

                    // The "LandingComplete" function is called after an amount of time that equals the playing time of the soft landing animation
                    Invoke("LandingComplete", softLandingClip.length / softLandingSpeed);
                }
            }
        }

        // Deals with ignoring collision with "BallWall" (invisible ball walls)
        if (collision.collider.tag == "BallWall")
        {
            // The wall only blocks the ball; the player passes through it from the first contact
            // on.
            Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());
        }

        // 1) Deals with "reset" collision issue when player is jumping into the ball from below and it stops in the middle of it 
        // 2) Deals with constant jumping after jumping from the ball
        if (collision.collider.tag == "Ball")
        {
            // (1) Without this if statement the player is sometimes completely stopped even if there is no horizontal movement (Unity bug?)
            // 1) checks if velocity >= 3 or <= -3
            // 2) checks if player is on the ground before collision with the ball (velocity == 0 while jumping into the ball from the side)
            // 3) checks if player is not on the ground before collision with the ball
            if (rb.velocity.y <= -3f && !bIsOnGround || 
                rb.velocity.y > -3f && rb.velocity.y < 3f && bIsOnGround ||
                rb.velocity.y > -3f && rb.velocity.y < 3f) 
            {
                // This function also checks if ball and player / shadow is colliding
                GameObject.FindGameObjectWithTag("Ball").GetComponent<BallClass>().PlayerBallInteractionNoVelocityFix();
            }
        }
    }

    /** Method to communicate which clip should be played */
    private void ChangeAnimationState(Animator animationController, string newState)
    {
        // Stop the same animation from interrupting itself; the player and its shadow each keep
        // their own state
        if ((animationController == animator ? currentState : currentShadowState) == newState) return;

        // Start playing specific animation
        animationController.Play(newState);

        // Reassign the current state
        if (animationController == animator)
        {
            currentState = newState;
        }
        else
        {
            currentShadowState = newState;
        }
    }

    /** Method to communicate that landing is complete */
    private void LandingComplete()
    {
        // Invoked with a delay equal to the landing clip time divided by the landing speed.
        bIsLanding = false;
    }

    /** Calculate deadzone - reduce the input acceleration by given value to lower movement sensitivty */
    private float CalculatingDeadZoneValue(float value)
    {
        // Sensitivity is read from preferences on every physics step, so changes take effect at
        // once; until the options menu stores one, the value is kept as it is.
        var playerPrefSensitivityValue = PlayerPrefs.GetFloat("xAxisSensitivity", 1f);

        // Values inside plus or minus the dead zone become 0. With a dead zone of 0.2 and
        // sensitivity 1.5, an input of 0.5 becomes 0.75 and 0.8 becomes 1.2, which is clamped to
        // 1.
        if ((value > 0f && value < inputAccelerationMinDeadZone) || (value < 0f && value > inputAccelerationMinDeadZone * -1f))
        {
            value = 0f;
        }

        value *= playerPrefSensitivityValue;

        if (value > 1f)
        {
            value = 1f;
        }

        if (value < -1f)
        {
            value = -1f;
        }

        return value;
    }

    private void EnableVirtualControls(bool enable)
    {
        if (enable)
        {
            virtualJoystickClass = virtualJoystick.GetComponent<CustomJoystick>();

            // Change the way the player is jumping and moving (including identifying collision issues and fixing them)
            playerJumping = VirtualButtonJump;
            playerMoving = VirtualJoystickMoving;

            // Current color of the control buttons and joystick 
            // Used on joins and on button / joystick color reset
            onVJoyNonMovementColor = virtualJoystick.GetComponent<Image>().color;
            onVJoyHandleNonMovementColor = virtualJoystickHandle.GetComponent<Image>().color;

            // Retrieving player preferences - dead zone setting
            virtualJoystickClass.DeadZone = PlayerPrefs.GetFloat("xAxisDeadZone");
        }
        // Runs for both values, so disabling also hides every object tagged "VirtualControl".
        foreach (var control in GameObject.FindGameObjectsWithTag("VirtualControl"))
        {
            control.SetActive(enable);
        }
    }

    /** Switch from the run animation to the jump animation while jumping. */
    private void PlayRunAnimationWhileJumpingFix()
    {
        // Only the main animator state is checked; if it shows run mid-jump, both animators are
        // forced back to their jump states.
        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(PLAYER_RUN) ||
            animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(SHADOW_RUN))
        {
            animator.CrossFade(PLAYER_JUMP, 0.01f);
            shadow_animator.CrossFade(SHADOW_JUMP, 0.01f);
        }
    }
}
