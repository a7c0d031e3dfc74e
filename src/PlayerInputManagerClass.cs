using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using System.Linq;


// *! Requires PlayerClass.cs to work, which is a collision related script for the animator
// ** Joining requires "USE ALL BINGINGS" enabled in PlayerManager 
// *** Max player number is required to be 2 in PlayerManager

// PlayerInputManagerClass: joining with a new controller / keyboard or even 2 players using the same controller scheme
// --  Allows 2 players only to join
// --  Joining requires gamepad, keyboard binding "WASD" or "ArrowsKeyboard"
// --  Automatically switches OS sprite by joined player count
// --  Runtime Animator Controller is, the same, dependent on player count, but also requires the game object to has an Animator Component
// --  Update 1: Player placement after join
// --  ** Update 2: Control helper (might be temporarily, will be revamped with an image next release)
// --  *** Update 3: Player asign at Game Statistic (Team)

public class Scheme
{
    public string Name { set; get; }
    public Key[] Keys { set; get; }
}

public class DefaultPosition
{
    /// <summary>
    /// Spawn points are mirrored around x = 0, which is also the line BallEvents uses to decide
    /// which side scored.
    /// </summary>
    private readonly Vector3 p1 = new Vector3(-19.7f, 0.5900002f, 0);
    private readonly Vector3 p2 = new Vector3(19.7f, 0.5900002f, 0);

    public Vector3 Player_1 { get => p1; }
    public Vector3 Player_2 { get => p2; }
}

public class PlayerInputManagerClass : MonoBehaviour
{
    GameManagerClass gameManager;
    GameStatistics gameStats;

    PlayerInputManager playerManager;

    [SerializeField]
    GameObject playerPrefab;

    [SerializeField]
    GameObject aiPlayerPrefab;

    List<Scheme> schemes;
    List<string> currentAddedInputDevices;
    TextMeshProUGUI controlHelper;

    DefaultPosition defaultPosition;

    private void Awake()
    {
        currentAddedInputDevices = new List<string>();

        schemes = new List<Scheme>
        {
            new Scheme() { Name = "ArrowsKeyboard", Keys = ArrowsKeyboardKeys },
            new Scheme() { Name = "WASDKeyboard", Keys = WASDKeyboardKeys }
        };

        gameManager = transform.parent.GetComponent<GameManagerClass>();
        gameStats = transform.parent.GetComponent<GameStatistics>();
        playerManager = GetComponent<PlayerInputManager>();
        // Joining is done by hand in FixedUpdate through PlayerInput.Instantiate, not by the
        // manager's own join behaviour.
        playerManager.EnableJoining();

        controlHelper = GameObject.Find("ControlHelper").GetComponent<TextMeshProUGUI>();
        controlHelper.enabled = false;

        defaultPosition = new DefaultPosition();
    }

    private void FixedUpdate()
    {
        if (playerManager.joiningEnabled)
        {
            if (SceneManager.GetActiveScene().name == "Blob-Multiplayer-Demo")
            {
                controlHelper.enabled = true;

                // Join Keyboard
                if ((Keyboard.current != null) && Keyboard.current.anyKey.isPressed)
                {
                    string scheme = GetUsedKeyboardScheme();

                    if (scheme != null)
                    {
                        // One keyboard can host two players, one per scheme, so the key includes
                        // the scheme name; gamepads are keyed by device name only.
                        if (!currentAddedInputDevices.Contains(Keyboard.current.name + "/" + scheme))
                        {
                            currentAddedInputDevices.Add(Keyboard.current.name + "/" + scheme);
                            // The prefab asset itself is changed before each spawn, so the sprite
                            // and controller set here apply to this player.
                            BeforeInstantiate();
                            PlayerInput.Instantiate(playerPrefab, playerManager.playerCount, scheme, playerManager.fixedNumberOfSplitScreens, Keyboard.current);
                        }
                    }
                }

                // Join Gamepad
                if ((Gamepad.current != null) && Gamepad.current.buttonSouth.isPressed  && !currentAddedInputDevices.Contains(Gamepad.current.name))
                {
                    currentAddedInputDevices.Add(Gamepad.current.name);
                    BeforeInstantiate();
                    // Only the gamepad that is current at that moment can join, and two gamepads
                    // with the same device name count as one.
                    PlayerInput.Instantiate(playerPrefab, playerManager.playerCount, "Gamepad", playerManager.fixedNumberOfSplitScreens, Gamepad.current);
                }
            }
        }
    }

    // Feature: Temporarily: Change OS and Animations
    // Feature: Players sprites, animations and color
    private void BeforeInstantiate()
    {
        // The count is taken before the new player exists: 0 gives the blue look, 1 the pink one,
        // and more keep the last look.
        switch (GameObject.FindGameObjectsWithTag("Player").Length)
        {
            case 0:
                playerPrefab.GetComponent<SpriteRenderer>().sprite = Resources.LoadAll<Sprite>("Characters/Blobs/blue/_blob_blue")[0];
                playerPrefab.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Characters/Blobs/blue/_blob_blue-PlayerController");
                break;
            case 1:
                playerPrefab.GetComponent<SpriteRenderer>().sprite = Resources.LoadAll<Sprite>("Characters/Blobs/pink/_blob_pink")[0];
                playerPrefab.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Characters/Blobs/pink/_blob_pink-PlayerController");
                break;
            default: break;
        }
    }

    // Feature: Placing player on a starting position
    // Feature: Control Helper
    // Feature: Assign player to game statistic
    public void PlayerJoined(PlayerInput input)
    {
        int maxPlayer = GetComponent<PlayerInputManager>().maxPlayerCount;

        GameObject[] playerObj = GameObject.FindGameObjectsWithTag("Player");

        // The number of players found decides the place and team of the one who joined; the order
        // returned by FindGameObjectsWithTag is not fixed, so the joined player is taken from input.
        switch (playerObj.Length)
        {
            case 1:
                playerObj[0].GetComponent<Rigidbody2D>().transform.position = defaultPosition.Player_1;
                playerObj[0].GetComponent<PlayerData>().ID = 1;
                gameStats.GetComponent<GameStatistics>().getTeam(1).addPlayer(playerObj[0].GetComponent<PlayerData>());
                controlHelper.transform.localPosition = new Vector3(475f, 400f, 0);

                Debug.Log("PlayerClass: Player 1 joined the game");
                break;
            case 2:
                input.GetComponent<Rigidbody2D>().transform.position = defaultPosition.Player_2;
                input.GetComponent<PlayerData>().ID = 2;
                gameStats.GetComponent<GameStatistics>().getTeam(2).addPlayer(input.GetComponent<PlayerData>());
                controlHelper.enabled = false;

                Debug.Log("PlayerClass: Player 2 joined the game");
                break;
            default: break;
        }

        // When the manager's maximum is reached, joining stops and the game manager is told to
        // start.
        if (playerObj.Length == maxPlayer)
        {
            playerManager.DisableJoining();
            gameManager.PlayersAreReady();
        }
    }

    public void ResetPlayerPositions()
    {
        GameObject[] playerObj = GameObject.FindGameObjectsWithTag("Player");

        switch (playerObj.Length)
        {
            case 1:
                playerObj[0].GetComponent<Rigidbody2D>().transform.position = defaultPosition.Player_1;
                break;
            case 2:
                // The search order is not fixed, so each player goes back to the place of its ID.
                playerObj[0].GetComponent<Rigidbody2D>().transform.position = playerObj[0].GetComponent<PlayerData>().ID == 2 ? defaultPosition.Player_2 : defaultPosition.Player_1;
                playerObj[1].GetComponent<Rigidbody2D>().transform.position = playerObj[1].GetComponent<PlayerData>().ID == 2 ? defaultPosition.Player_2 : defaultPosition.Player_1;
                break;
            default: break;
        }
    }

    // Controls helper include
    Key[] ArrowsKeyboardKeys = new Key[] { Key.UpArrow, Key.LeftArrow, Key.RightArrow };
    Key[] WASDKeyboardKeys = new Key[] { Key.W, Key.A, Key.D };

    /// <summary>
    /// Returns the first pressed key in array order, or Key.None if none of them is pressed.
    /// </summary>
    Key WhichKeyWasPressed (Key[] keys)
    {
        foreach (var key in keys)
        {
            if(Keyboard.current[key].isPressed)
            {
                return key;
            }
        }

        return Key.None;
    }

    string GetUsedKeyboardScheme()
    {
        // Arrow keys are checked before WASD, so when both sets are held the arrows scheme wins.
        foreach (var scheme in schemes)
        {
            if (WhichKeyWasPressed(scheme.Keys) != Key.None)
            {
                return scheme.Name;
            }
        }
        return null;
    }

    bool IsSchemeAlreadyInUse(string keyBoardScheme)
    {
        var playerObjects = GameObject.FindGameObjectsWithTag("Player");

        foreach (var player in playerObjects)
        {
            if(keyBoardScheme == player.GetComponent<PlayerInput>().currentControlScheme)
            {
                return true;
            }
        }

        return false;
    }
}
