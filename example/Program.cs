// The host: loads Menu-Demo, or the scene its first argument names, then runs frames, taking a
// player's input as typed commands, one a line (see README). Logs and sounds print as they happen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using Unity.MLAgents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Run steps this many frames between looks at the screen texts. At Engine's fixed 0.02 s a
    /// frame, that is the 0.4 s in Run's summary.
    /// </summary>
    const int framesBetweenLooks = 20;
    /// <summary>
    /// Controls a finger is on, each with its last dragged position. An entry makes the next Drag
    /// skip OnPointerDown, and Lift needs one to send OnPointerUp with that position.
    /// </summary>
    static readonly Dictionary<GameObject, Vector2> fingers = new Dictionary<GameObject, Vector2>();
    /// <summary>
    /// Text each object showed at the last look, or "" when hidden or empty. Run prints a text only
    /// when it differs from this.
    /// </summary>
    static readonly Dictionary<GameObject, string> shownTexts = new Dictionary<GameObject, string>();

    public static void Main(string[] args)
    {
        bool quit = false;
        // Application.Quit raises quitting, so a quit from the game ends the read loop before the
        // next line is read.
        Application.quitting += () => quit = true;
        // Scenes must be registered first, because Engine.LoadScene throws for a name it does not
        // know.
        Scenes.Register();
        InputSystem.AddDevice<Keyboard>();
        // LoadScene only records the name. The Step that follows runs the frame in which the scene
        // is built, woken and started, so it is live before the first command.
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Menu-Demo");
        Engine.Step();

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                // Runs of spaces count as one separator, so "run  2" gives the words run and 2.
                Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (ArgumentException e)
            {
                // Only ArgumentException is reported, and the loop reads on. The commands throw it
                // for bad input, as Engine.LoadScene does for an unknown scene; any other
                // exception ends the program.
                Console.WriteLine(line + ": " + e.Message);
            }
        }
    }

    static void Execute(string[] words)
    {
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            case "scene":
                Expect(words, 2);
                SceneManager.LoadScene(words[1]);
                // A scene load takes effect at the next frame, so one frame is stepped at once.
                Engine.Step();
                break;
            case "run":
                Expect(words, 2);
                Run(Number(words[1]));
                break;
            case "press":
            case "release":
                Expect(words, 2);
                // Only the control's state changes here; scripts see it in frames stepped later by
                // run.
                Button(words[1]).isPressed = words[0] == "press";
                break;
            case "gamepad":
                InputSystem.AddDevice<Gamepad>();
                break;
            case "touchscreen":
                InputSystem.AddDevice<Touchscreen>();
                break;
            case "platform":
                Expect(words, 2);
                // Enum.TryParse also takes numbers, so "3" gives Android; Enum.IsDefined turns
                // away numbers with no member, such as "7".
                Application.platform = Enum.TryParse(words[1], out RuntimePlatform platform) && Enum.IsDefined(platform)
                    ? platform
                    : throw new ArgumentException("no platform " + words[1]);
                break;
            case "send":
                // send takes a name and a method, plus one optional string argument. Four words
                // expect 4 and any other count expects 3, so "send Ball" fails with "send takes 2
                // value(s)".
                Expect(words, words.Length == 4 ? 4 : 3);
                // Without the third value, the message goes with a null argument.
                Find(words[1]).SendMessage(words[2], words.Length == 4 ? words[3] : null);
                break;
            case "active":
                Expect(words, 3);
                // on gives true and off gives false; any other word reaches the throw inside the
                // conditional.
                Find(words[1]).SetActive(words[2] == "on" || (words[2] == "off" ? false : throw new ArgumentException("on or off")));
                break;
            case "move":
            case "jump":
                Expect(words, 3);
                float value = Number(words[2]);
                // A nonzero value is reported as Performed and zero as Canceled, so "jump Player
                // 1" followed by "jump Player 0" presses and then releases jump.
                var phase = value != 0 ? InputActionPhase.Performed : InputActionPhase.Canceled;
                Find(words[1]).SendMessage(words[0] == "move" ? "onMove" : "onJump", new InputAction.CallbackContext(value, phase));
                break;
            case "drag":
                Expect(words, 4);
                // CustomJoystick measures X and Y from its own transform position, so they must be
                // in the same space as the scene's positions.
                Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
                break;
            case "lift":
                Expect(words, 2);
                Lift(Find(words[1]));
                break;
            case "put":
                // put takes x and y, or x, y and a velocity. Six words expect 6, and any other
                // count expects 4.
                Expect(words, words.Length == 6 ? 6 : 4);
                Put(Find(words[1]), words.Skip(2).Select(Number).ToArray());
                break;
            case "touch":
                Expect(words, 3);
                // Collide gives false and delivers no contact when either object lacks a
                // Collider2D or is inactive, or when the pair is set to ignore each other.
                if (!Engine.Collide(Find(words[1]), Find(words[2])))
                {
                    Console.WriteLine(words[1] + " and " + words[2] + " pass through each other");
                }
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException("no such command");
        }
    }

    static void Expect(string[] words, int count)
    {
        if (words.Length != count)
        {
            // The count shown leaves out the command itself: "run" alone gives "run takes 1
            // value(s)".
            throw new ArgumentException(words[0] + " takes " + (count - 1) + " value(s)");
        }
    }

    static float Number(string word)
    {
        // Invariant culture makes the dot the decimal separator whatever the machine's locale, and
        // NumberStyles.Float allows a sign and an exponent such as 1e-3.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number)
            ? number
            : throw new ArgumentException("not a number: " + word);
    }

    /// <summary>NAME, inactive objects included, or NAME#N for the Nth object of that name.</summary>
    static GameObject Find(string word)
    {
        int hash = word.LastIndexOf('#');
        int nth = 1;
        // hash > 0 keeps a leading # as part of the name. A failed int.TryParse sets nth to 0 and
        // the whole word is the name, so "A#b" looks for A#b.
        string name = hash > 0 && int.TryParse(word.Substring(hash + 1), out nth) ? word.Substring(0, hash) : word;
        // Math.Max turns a count of 0 or below into 1: "Ball#2" skips one Ball and takes the next,
        // and "Ball#0" takes the first. Objects turned into prefabs are not in Engine.Objects and
        // are never found.
        return Engine.Objects.Where(o => o.name == name).Skip(Math.Max(nth, 1) - 1).FirstOrDefault()
            ?? throw new ArgumentException("no object " + word);
    }

    static ButtonControl Button(string word)
    {
        // buttonSouth is the only gamepad control; every other word must name a member of Key.
        if (word == "buttonSouth")
        {
            return (Gamepad.current ?? throw new ArgumentException("no gamepad is connected")).buttonSouth;
        }
        // IsDefined shuts out numeric words that name no key.
        if (!Enum.TryParse(word, out Key key) || !Enum.IsDefined(key))
        {
            throw new ArgumentException("no key " + word);
        }
        return (Keyboard.current ?? throw new ArgumentException("no keyboard is connected"))[key];
    }

    /// <summary>A finger on a touch control: pressed the first time, then dragged.</summary>
    static void Drag(GameObject control, Vector2 position)
    {
        // A control under an inactive parent counts as hidden too.
        if (!control.activeInHierarchy)
        {
            throw new ArgumentException(control.name + " is not shown");
        }
        var eventData = new PointerEventData { position = position };
        if (!fingers.ContainsKey(control))
        {
            // The first touch sends OnPointerDown before OnDrag. CustomJoystick's OnPointerDown
            // itself calls OnDrag, so its handle is placed twice at the same spot; a control
            // without a handler is passed over by ?.
            control.GetComponent<IPointerDownHandler>()?.OnPointerDown(eventData);
        }
        fingers[control] = position;
        control.GetComponent<IDragHandler>()?.OnDrag(eventData);
    }

    static void Lift(GameObject control)
    {
        if (!fingers.Remove(control, out var position))
        {
            throw new ArgumentException("no finger on " + control.name);
        }
        // The up event carries the last dragged position, since Lift is given none.
        control.GetComponent<IPointerUpHandler>()?.OnPointerUp(new PointerEventData { position = position });
    }

    /// <summary>Where physics has moved a body, and its velocity if given.</summary>
    static void Put(GameObject body, float[] values)
    {
        // z is kept, so only the 2D position changes.
        body.transform.position = new Vector3(values[0], values[1], body.transform.position.z);
        // The velocity is set only with the four-value form; two values move the body and leave
        // its velocity alone.
        if (values.Length == 4)
        {
            (body.GetComponent<Rigidbody2D>() ?? throw new ArgumentException(body.name + " has no body")).velocity =
                new Vector2(values[2], values[3]);
        }
    }

    /// <summary>Runs frames, printing each text that appears or changes, looked at every 0.4 s.</summary>
    static void Run(float seconds)
    {
        // Frames are rounded from the seconds and run in chunks of 20, with a look after each.
        // "run 1" at 0.02 s gives 50 frames, run as 20, 20 and 10; a time below half a frame, or a
        // negative one, gives 0 frames and nothing runs.
        for (int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0; frames -= framesBetweenLooks)
        {
            Engine.Step(Math.Min(frames, framesBetweenLooks));
            foreach (var o in Engine.Objects)
            {
                var text = o.GetComponent<TextMeshProUGUI>();
                // Missing, disabled or hidden text counts as "" and is never printed.
                string shown = text && text.enabled && o.activeInHierarchy ? text.text : "";
                // Points prints "0 : 0" at the first look after it appears, and again only when it
                // changes, say to "1 : 0".
                if (shown != "" && (!shownTexts.TryGetValue(o, out var before) || before != shown))
                {
                    Console.WriteLine("[screen] " + o.name + ": " + shown);
                }
                // Storing "" too means a text that is hidden and then shown again with the same
                // words prints a second time.
                shownTexts[o] = shown;
            }
        }
    }

    /// <summary>The screen: its mode, then visible texts, images and sprites, bodies, controls and agents.</summary>
    static void Show()
    {
        Console.WriteLine("screen " + Screen.currentResolution + " " + Screen.fullScreenMode);
        // Only objects active in the hierarchy are listed, in creation order. One object can give
        // several lines, one for each kind of component it has.
        foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            // The position converts to a Vector2 here, so z is left out.
            string at = " at " + Pair(o.transform.position) + " ";
            var text = o.GetComponent<TextMeshProUGUI>();
            if (text && text.enabled)
            {
                Console.WriteLine("text " + o.name + " \"" + text.text + "\"" + at + Colour(text.color));
            }
            var image = o.GetComponent<Image>();
            if (image && image.enabled)
            {
                Console.WriteLine("image " + o.name + at + Colour(image.color));
            }
            var sprite = o.GetComponent<SpriteRenderer>();
            if (sprite && sprite.enabled)
            {
                Console.WriteLine("sprite " + o.name + " " + (sprite.sprite ? sprite.sprite.name : "(none)") + at + Colour(sprite.color));
            }
            var body = o.GetComponent<Rigidbody2D>();
            if (body)
            {
                Console.WriteLine("body " + o.name + at + "velocity " + Pair(body.velocity) + " gravity " + Format(body.gravityScale));
            }
            var slider = o.GetComponent<Slider>();
            if (slider)
            {
                Console.WriteLine("slider " + o.name + " " + Format(slider.value) + " (min " + Format(slider.minValue) + ")");
            }
            var dropdown = o.GetComponent<TMP_Dropdown>();
            if (dropdown)
            {
                // The value is the index of the chosen option in the list that follows.
                Console.WriteLine("dropdown " + o.name + " " + dropdown.value + " of [" + string.Join(" | ", dropdown.options.Select(d => d.text)) + "]");
            }
            var agent = o.GetComponent<Agent>();
            if (agent)
            {
                Console.WriteLine("agent " + o.name + " observes " + string.Join(", ", agent.GetObservations().Select(Format)));
            }
        }
    }

    static string Pair(Vector2 v)
    {
        return "(" + Format(v.x) + ", " + Format(v.y) + ")";
    }

    /// <summary>
    /// The parameter is a Color32, so a Color passed in is converted and printed as four byte
    /// channels.
    /// </summary>
    static string Colour(Color32 c)
    {
        return "RGBA(" + c.r + ", " + c.g + ", " + c.b + ", " + c.a + ")";
    }

    static string Format(float value)
    {
        // Up to two decimals, with trailing zeros and a bare point dropped: 1.5 gives "1.5", 2
        // gives "2" and 0.333 gives "0.33". Invariant culture keeps the dot.
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
