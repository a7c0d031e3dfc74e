// The scenes of the build, as the host would load them from their files: the objects that the
// scripts look up, with their inspector values, and the blank placeholder art that Resources serves.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Both Blob scenes share Court, which tells them apart by the active scene's name. Art
    /// registers the blue and pink assets that Resources.Load then finds.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("Menu-Demo", Menu);
        Engine.AddScene("Blob-Multiplayer-Demo", Court);
        Engine.AddScene("Blob-Singleplayer-Demo", Court);
        Art("blue");
        Art("pink");
    }

    /// <summary>Sets a serialized field, as the inspector does.</summary>
    public static void Set(object component, string field, object value)
    {
        // GetField searches the component's runtime type, and private fields declared on a base
        // class are not found. The value's type must fit the field, as with the int 0 and the
        // float 1.5f below.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .SetValue(component, value);
    }

    static void Menu()
    {
        var canvas = Make("Canvas", null, 0, 0, typeof(CanvasMenuClass));
        Set(canvas.GetComponent<CanvasMenuClass>(), "defaultDisplaySettings", 0);
        Make("Version", canvas, 0, -500, typeof(TextMeshProUGUI));
        Make("MainMenu", canvas, 0, 0, typeof(MainMenuClass));

        var options = Make("OptionsMenu", canvas, 0, 0, typeof(OptionsMenuClass));
        var optionsMenu = options.GetComponent<OptionsMenuClass>();
        Set(optionsMenu, "defaultXAxisSensitivity", 1.5f);
        Set(optionsMenu, "defaultXAxisDeadZone", 0.2f);
        // These listeners take the place of the inspector's event wiring: each slider calls the
        // options menu's handler with its new value.
        Make("XAxisSensitivitySlider", options, 0, 200, typeof(Slider)).GetComponent<Slider>()
            .onValueChanged.AddListener(optionsMenu.xAxisSensitivityOnSliderValueChanged);
        Make("XAxisSensitivitySliderValue", options, 300, 200, typeof(TextMeshProUGUI));
        Make("XAxisDeadZoneSlider", options, 0, 100, typeof(Slider)).GetComponent<Slider>()
            .onValueChanged.AddListener(optionsMenu.xAxisDeadZoneOnSliderValueChanged);
        Make("XAxisDeadZoneSliderValue", options, 300, 100, typeof(TextMeshProUGUI));
        var display = Make("DisplayDropdown", options, 0, 0, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
        // Options are added in this order, so dropdown value 0 is Exclusive, 1 is Borderless and 2
        // is Windowed.
        foreach (var type in new[] { "Exclusive", "Borderless", "Windowed" })
        {
            display.options.Add(new TMP_Dropdown.OptionData(type));
        }
        display.onValueChanged.AddListener(optionsMenu.DisplayDropdownValueChanged);
        // ResolutionDropdown starts with no options.
        Make("ResolutionDropdown", options, 0, -100, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>()
            .onValueChanged.AddListener(optionsMenu.ResolutionDropdownValueChanged);
        // OptionsMenu starts inactive. Engine.Awake skips objects that are not active in the
        // hierarchy, so its behaviours get no Awake or OnEnable while it stays hidden.
        options.SetActive(false);
    }

    /// <summary>Blob-Multiplayer-Demo, and Blob-Singleplayer-Demo with its player, touch controls and agent.</summary>
    static void Court()
    {
        var manager = Make("GameManager", null, 0, 0, typeof(GameManagerClass), typeof(GameStatistics));
        // Engine.Prefab takes the player and its shadow out of the scene, so they get no frames
        // and Find cannot see them. PlayerInputManagerClass receives the player through
        // playerPrefab.
        var prefab = Engine.Prefab(Player("Player"));
        var joining = Make("PlayerInputManager", manager, 0, 0, typeof(PlayerInputManagerClass), typeof(PlayerInputManager));
        var inputManager = joining.GetComponent<PlayerInputManager>();
        // Joining stops at two players.
        inputManager.maxPlayerCount = 2;
        inputManager.playerJoinedEvent.AddListener(joining.GetComponent<PlayerInputManagerClass>().PlayerJoined);
        Set(joining.GetComponent<PlayerInputManagerClass>(), "playerPrefab", prefab);

        // The ball starts 32 units above the court's centre.
        var ball = Make("Ball", null, 0, 32, typeof(Rigidbody2D), typeof(Collider2D), typeof(SpriteRenderer), typeof(BallClass),
            typeof(BallEvents), typeof(BallShadowEffectClass), typeof(BallGhostEffectClass));
        ball.tag = "Ball";
        Make("Player-Wall", null, 0, 10, typeof(Collider2D), typeof(SpriteRenderer)).tag = "PlayerWall";
        Make("Ground", null, 0, -1, typeof(Collider2D)).tag = "Ground";
        Make("Net", null, 0, 4, typeof(Collider2D)).tag = "Net";
        // The two ball walls stand 36 units on either side of x 0, where the net is.
        Make("LeftBallWall", null, -36, 20, typeof(Collider2D)).tag = "BallWall";
        Make("RightBallWall", null, 36, 20, typeof(Collider2D)).tag = "BallWall";

        Text("Counter", 0, 200, "");
        Text("Winner", 0, 320, "WINNER");
        Text("Points", 0, 280, "0 : 0");
        Text("ControlHelper", -475, 400, "Hold Up, Left or Right, or W, A or D, or a gamepad's south button to join");
        // GameClock gets TimerClass after it is made, and its countdown field takes the string
        // "01:30".
        Set(Text("GameClock", 0, 440, "").AddComponent<TimerClass>(), "countdown", "01:30");
        var menu = Make("DemoMenu", null, 0, 0, typeof(GameMenuClass));
        Make("DemoReloadButton", menu, -100, -400, typeof(Image));
        Make("DemoQuitButton", menu, 100, -400, typeof(Image));
        Make("referee-whistle-blow", null, 0, 0, typeof(AudioSource));
        Make("referee-double-whistle-blow", null, 0, 0, typeof(AudioSource));
        Make("volleyball-hit", null, 0, 0, typeof(AudioSource));
        Make("Main Camera", null, 0, 0, typeof(MainCameraClass));

        // Engine.Load has already set sceneName to the scene being built, so GetActiveScene names
        // it here and only Blob-Singleplayer-Demo gets the single-player objects.
        if (SceneManager.GetActiveScene().name == "Blob-Singleplayer-Demo")
        {
            Singleplayer(ball);
        }
    }

    static void Singleplayer(GameObject ball)
    {
        var joystick = Make("VirtualJoystick", null, -700, -300, typeof(Image), typeof(CustomJoystick));
        joystick.tag = "VirtualControl";
        // A width of 200 gives CustomJoystick a radius of 100. With the joystick at (-700, -300),
        // "drag VirtualJoystick -650 -300" is an offset of 50, so Horizontal is 0.5 unless
        // DeadZone is 0.5 or more.
        joystick.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        joystick.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
        var handle = Make("VirtualJoystickHandle", joystick, -700, -300, typeof(Image));
        Set(joystick.GetComponent<CustomJoystick>(), "handle", handle.transform);
        var jumpButton = Make("VirtualJumpButton", null, 700, -300, typeof(Image), typeof(VirtualButtonClass), typeof(EventTrigger));
        jumpButton.tag = "VirtualControl";

        var player = Player("Player");
        // In single-player the player is a scene object rather than a prefab copy, placed at
        // (-19.7, 0.59).
        player.transform.position = new Vector3(-19.7f, 0.59f, 0);
        // These are the paths that Art builds for blue.
        player.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Characters/Blobs/blue/_blob_blue");
        player.GetComponent<Animator>().runtimeAnimatorController =
            Resources.Load<RuntimeAnimatorController>("Characters/Blobs/blue/_blob_blue-PlayerController");
        var playerClass = player.GetComponent<PlayerClass>();
        Set(playerClass, "virtualJoystick", joystick);
        Set(playerClass, "virtualJoystickHandle", handle);
        // EventTrigger entries wire the jump button's pointer down and up to the player's
        // handlers, as the inspector would.
        Trigger(jumpButton, EventTriggerType.PointerDown, playerClass.onVirtualJumpPressed);
        Trigger(jumpButton, EventTriggerType.PointerUp, playerClass.onVirtualJumpReleased);

        // The AI is given the ball object directly.
        Set(Make("PlayerAI", null, 0, 0, typeof(PlayerClassAI)).GetComponent<PlayerClassAI>(), "ball", ball);
    }

    /// <summary>The player prefab; child 0 is its shadow.</summary>
    static GameObject Player(string name)
    {
        var player = Make(name, null, 0, 0, typeof(Rigidbody2D), typeof(Collider2D), typeof(SpriteRenderer), typeof(Animator),
            typeof(PlayerClass), typeof(PlayerData), typeof(PlayerInput));
        player.tag = "Player";
        Make("PlayerShadow", player, 0, 0, typeof(SpriteRenderer), typeof(Animator), typeof(PlayerShadowSpriteClass));
        return player;
    }

    static void Trigger(GameObject control, EventTriggerType eventID, UnityAction<BaseEventData> call)
    {
        var entry = new EventTrigger.Entry { eventID = eventID };
        entry.callback.AddListener(call);
        control.GetComponent<EventTrigger>().triggers.Add(entry);
    }

    static GameObject Text(string name, float x, float y, string text)
    {
        var made = Make(name, null, x, y, typeof(TextMeshProUGUI));
        made.GetComponent<TextMeshProUGUI>().text = text;
        return made;
    }

    static GameObject Make(string name, GameObject parent, float x, float y, params Type[] components)
    {
        var made = new GameObject(name, components);
        // parent ? uses Unity's object truthiness, so a null parent makes a root object. The
        // position is set after parenting, so x and y are world coordinates; that is why the
        // joystick and its handle both sit at (-700, -300).
        made.transform.parent = parent ? parent.transform : null;
        made.transform.position = new Vector3(x, y, 0);
        return made;
    }

    /// <summary>A blank sprite and an animator controller with the clips that PlayerClass names.</summary>
    static void Art(string colour)
    {
        // For blue, the sprite lives at Characters/Blobs/blue/_blob_blue and is named
        // _blob_blue_0, and the controller adds -PlayerController to both.
        string path = "Characters/Blobs/" + colour + "/_blob_" + colour;
        Engine.AddAsset(path, new Sprite { name = "_blob_" + colour + "_0" });
        Engine.AddAsset(path + "-PlayerController", new RuntimeAnimatorController
        {
            name = "_blob_" + colour + "-PlayerController",
            animationClips = new[]
            {
                Clip("blob_run (1,2,3,2,1)"),
                Clip("blob_soft_landing (0,1,2,3,2,1)"),
                Clip("blob_hard_landing (0,1,2,3,4,4,3,2,1)")
            }
        });
    }

    /// <summary>As long as the frames its name lists, at 12 frames a second.</summary>
    static AnimationClip Clip(string name)
    {
        // The comma-separated parts are counted: blob_run lists 5 frames, so 5/12 is about 0.42 s;
        // the soft landing's 6 give 0.5 s and the hard landing's 9 give 0.75 s.
        return new AnimationClip { name = name, length = name.Split(',').Length / 12f };
    }
}
