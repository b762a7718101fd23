// Stand-in for the Unity Input System package and legacy Input, written from the callers in src/.
// The host sets the devices' state through EngineHost; edges are the change since the previous frame.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => InputSystem.InputState.position;
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Only a subset of Unity's Key members is declared, so most members here have numeric values
    /// other than those of the same names in Unity's enum, and casts between Key and int give other
    /// numbers.
    /// </summary>
    public enum Key
    {
        None, Space, Enter, Tab, Escape, Backspace,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
    }

    internal static class InputState
    {
        internal static Vector2 mouse, position, delta;
        internal static readonly bool[] buttons = new bool[2];
        internal static readonly Dictionary<Key, bool> keys = new Dictionary<Key, bool>();
        internal static readonly List<ButtonControl> controls = new List<ButtonControl>();

        internal static void NextFrame()
        {
            if (controls.Count == 0) { _ = Mouse.current; _ = Keyboard.current; }
            delta = mouse - position;
            position = mouse;
            foreach (var c in controls) c.Next();
        }

        internal static void Clear()
        {
            mouse = position = delta = Vector2.zero;
            buttons[0] = buttons[1] = false;
            keys.Clear();
            foreach (var c in controls) { c.Next(); c.Next(); }
        }
    }

    public sealed class Mouse
    {
        /// <summary>
        /// This is never null in this stub, unlike Unity, where Mouse.current is null when no mouse
        /// is present.
        /// </summary>
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control(() => InputState.position);
        public Vector2Control delta { get; } = new Vector2Control(() => InputState.delta);
        public ButtonControl leftButton { get; } = new ButtonControl(() => InputState.buttons[0]);
        public ButtonControl rightButton { get; } = new ButtonControl(() => InputState.buttons[1]);
    }

    public sealed class Keyboard
    {
        /// <summary>
        /// This is never null in this stub, unlike Unity, where Keyboard.current is null when no
        /// keyboard is present.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        readonly Dictionary<Key, KeyControl> keyControls = new Dictionary<Key, KeyControl>();
        Keyboard() { foreach (Key k in System.Enum.GetValues(typeof(Key))) keyControls[k] = new KeyControl(k); }
        public KeyControl this[Key key] => keyControls[key];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl enterKey => this[Key.Enter];
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public sealed class Vector2Control
    {
        readonly System.Func<Vector2> read;
        internal Vector2Control(System.Func<Vector2> read) { this.read = read; }
        public Vector2 ReadValue() => read();
    }

    public class ButtonControl
    {
        readonly System.Func<bool> read;
        bool now, before;
        internal ButtonControl(System.Func<bool> read)
        {
            this.read = read;
            InputState.controls.Add(this);
        }
        internal void Next() { before = now; now = read(); }
        public bool isPressed => now;
        public bool wasPressedThisFrame => now && !before;
        public bool wasReleasedThisFrame => !now && before;
    }

    public sealed class KeyControl : ButtonControl
    {
        internal KeyControl(Key key) : base(() => InputState.keys.TryGetValue(key, out bool b) && b) { }
    }
}
