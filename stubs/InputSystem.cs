// Stand-in for Unity's Input System package: devices whose buttons the host presses and releases,
// action callbacks that the host makes, and the player input manager that counts joined players.
// Called members only.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, UpArrow, LeftArrow, RightArrow, A, D, W, O
    }

    public class ButtonControl
    {
        public bool isPressed { get; set; }
    }

    public class InputDevice
    {
        public string name { get; protected set; }
    }

    public class Keyboard : InputDevice
    {
        readonly Dictionary<Key, ButtonControl> keys = new Dictionary<Key, ButtonControl>();

        public Keyboard()
        {
            name = "Keyboard";
        }

        public static Keyboard current { get; internal set; }

        public ButtonControl this[Key key] => keys.TryGetValue(key, out var control) ? control : keys[key] = new ButtonControl();
        public ButtonControl oKey => this[Key.O];
        public ButtonControl anyKey => new ButtonControl { isPressed = keys.Values.Any(k => k.isPressed) };
    }

    public class Gamepad : InputDevice
    {
        public Gamepad()
        {
            name = "Gamepad";
        }

        public static Gamepad current { get; internal set; }
        public ButtonControl buttonSouth { get; } = new ButtonControl();
    }

    public class Touchscreen : InputDevice
    {
        public static Touchscreen current { get; internal set; }
    }

    public class InputSettings
    {
        public float defaultDeadzoneMin { get; set; } = 0.125f;
    }

    public static class InputSystem
    {
        public static InputSettings settings { get; } = new InputSettings();

        /// <summary>Connects a device, which becomes the current one of its kind.</summary>
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            switch (device)
            {
                case Keyboard keyboard: Keyboard.current = keyboard; break;
                case Gamepad gamepad: Gamepad.current = gamepad; break;
                case Touchscreen touchscreen: Touchscreen.current = touchscreen; break;
            }
            return device;
        }
    }

    public enum InputActionPhase { Waiting, Performed, Canceled }

    public class InputAction
    {
        public struct CallbackContext
        {
            readonly float value;

            public CallbackContext(float value, InputActionPhase phase)
            {
                this.value = value;
                this.phase = phase;
            }

            public InputActionPhase phase { get; }

            public TValue ReadValue<TValue>() where TValue : struct
            {
                // The stored float is unboxed, so only TValue float works, and any other type such
                // as Vector2 throws InvalidCastException; in Unity, ReadValue reads the control's
                // own value type.
                return (TValue)(object)value;
            }
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public string currentControlScheme { get; private set; }

        /// <summary>Copies the prefab into the scene and tells the scene's manager that a player joined.</summary>
        public static PlayerInput Instantiate(GameObject prefab, int playerIndex = -1, string controlScheme = null,
            int splitScreenIndex = -1, InputDevice pairWithDevice = null)
        {
            // The playerIndex, splitScreenIndex and pairWithDevice arguments are ignored here,
            // while Unity uses them to number the player and pair its devices.
            var input = Object.Instantiate(prefab).GetComponent<PlayerInput>();
            input.currentControlScheme = controlScheme;
            PlayerInputManager.instance?.Joined(input);
            return input;
        }
    }

    public class PlayerInputManager : MonoBehaviour
    {
        internal static PlayerInputManager instance;

        public int maxPlayerCount { get; set; } = -1;
        public int playerCount { get; private set; }
        public bool joiningEnabled { get; private set; }
        public int fixedNumberOfSplitScreens => -1;
        public UnityEvent<PlayerInput> playerJoinedEvent { get; } = new UnityEvent<PlayerInput>();

        public void EnableJoining()
        {
            joiningEnabled = true;
        }

        public void DisableJoining()
        {
            joiningEnabled = false;
        }

        void OnEnable()
        {
            instance = this;
        }

        internal void Joined(PlayerInput input)
        {
            playerCount++;
            playerJoinedEvent.Invoke(input);
        }
    }
}
