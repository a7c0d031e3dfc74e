using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh launch with a keyboard and the scenes as the example builds them; the console is captured.</summary>
public abstract class Game : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected Game()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Scenes.Register();
        InputSystem.AddDevice<Keyboard>();
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    protected static GameObject Find(string name) => Engine.Objects.First(o => o.name == name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static TextMeshProUGUI Text(string name) => Get<TextMeshProUGUI>(name);
    protected static GameObject[] Players => GameObject.FindGameObjectsWithTag("Player");

    protected static void Hold(Key key)
    {
        Keyboard.current[key].isPressed = true;
        Engine.Step();
        Keyboard.current[key].isPressed = false;
    }

    /// <summary>Both players joined by keyboard in Blob-Multiplayer-Demo.</summary>
    protected static GameObject[] Join()
    {
        Load("Blob-Multiplayer-Demo");
        Hold(Key.RightArrow);
        Hold(Key.D);
        return Players;
    }

    /// <summary>Joined, and the ball tipped off.</summary>
    protected static GameObject[] Play()
    {
        var players = Join();
        Engine.Run(5.5f);
        return players;
    }

    /// <summary>The ball's four ground contacts at x, and the physics step that follows.</summary>
    protected static void Land(float x)
    {
        var ball = Find("Ball");
        ball.transform.position = new Vector3(x, 0, 0);
        for (int i = 0; i < 4; i++)
        {
            Engine.Collide(ball, Find("Ground"));
        }
        Engine.Step();
    }

    /// <summary>The Move or Jump action: performed for a value, canceled for 0.</summary>
    protected static void Send(GameObject player, string action, float value)
    {
        var phase = value != 0 ? InputActionPhase.Performed : InputActionPhase.Canceled;
        player.SendMessage(action, new InputAction.CallbackContext(value, phase));
    }

    /// <summary>Runs each span, then checks the counter's text.</summary>
    protected static void AssertCounter(params (float seconds, string text)[] spans)
    {
        foreach (var (seconds, text) in spans)
        {
            Engine.Run(seconds);
            Assert.Equal(text, Text("Counter").text);
        }
    }

    protected static void AssertAt(float x, float y, GameObject o)
    {
        Assert.Equal(x, o.transform.position.x, 2);
        Assert.Equal(y, o.transform.position.y, 2);
    }

    protected int Count(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd() == line);
}
