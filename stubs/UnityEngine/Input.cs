// Stands in for the Unity engine's Input and KeyCode: there is no device here, so no mouse button is
// clicked and the mouse stays at the screen's bottom-left corner. A key is down only when the host
// presses it with PressKey, for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<KeyCode, long> s_Pressed = new Dictionary<KeyCode, long>();

        /// <summary>The pointer's position in pixels; there is no pointer, so it is the origin.</summary>
        public static Vector3 mousePosition => new Vector3(0f, 0f, 0f);

        /// <summary>Whether the key went down this frame: only a key the host pressed for it.</summary>
        public static bool GetKeyDown(KeyCode key) => s_Pressed.TryGetValue(key, out long frame) && frame == EngineHost.s_Frame;

        /// <summary>Whether the mouse button (0 left, 1 right, 2 middle) went down this frame; none ever does.</summary>
        public static bool GetMouseButtonDown(int button) => false;

        /// <summary>Host hook, no engine counterpart: the key goes down during the next frame.</summary>
        public static void PressKey(KeyCode key) => s_Pressed[key] = EngineHost.s_Frame + 1;
    }

    /// <summary>The engine's key codes (the values the engine gives them).</summary>
    public enum KeyCode
    {
        Escape = 27,
        R = 114,
        U = 117,
    }
}
