// Stands in for the Unity engine's Input and KeyCode: there is no device here, so no key is ever
// pressed, no mouse button clicked, and the mouse stays at the screen's bottom-left corner.
namespace UnityEngine
{
    public static class Input
    {
        /// <summary>The pointer's position in pixels; there is no pointer, so it is the origin.</summary>
        public static Vector3 mousePosition => new Vector3(0f, 0f, 0f);

        /// <summary>Whether the key went down this frame; no key ever does.</summary>
        public static bool GetKeyDown(KeyCode key) => false;

        /// <summary>Whether the mouse button (0 left, 1 right, 2 middle) went down this frame; none ever does.</summary>
        public static bool GetMouseButtonDown(int button) => false;
    }

    /// <summary>The engine's key codes (the values the engine gives them).</summary>
    public enum KeyCode
    {
        Escape = 27,
        R = 114,
        U = 117,
    }
}
