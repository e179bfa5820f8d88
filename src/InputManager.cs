using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns screen presses into game input events. It lives on its own scene object, made on first
/// use, and raises TAPPED with the screen position on the frame a press starts.
/// </summary>
public class InputManager : MonoBehaviour
{
    public enum InputEventType
    {
        TAPPED
    }

    private static InputManager s_Instance;

    private Dictionary<InputEventType, System.Action<Vector2>> mHandlers = new Dictionary<InputEventType, System.Action<Vector2>>();

    public static InputManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new GameObject("InputManager").AddComponent<InputManager>();
            }

            return s_Instance;
        }
    }

    public void AddEventHandler(InputEventType type, System.Action<Vector2> handler)
    {
        System.Action<Vector2> handlers;
        mHandlers.TryGetValue(type, out handlers);
        mHandlers[type] = handlers + handler;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaiseEvent(InputEventType.TAPPED, Input.mousePosition);
        }
    }

    /// <summary>
    /// Hands the event to its handlers. The poll raises TAPPED when a press starts; a host with no
    /// device raises it the same way.
    /// </summary>
    public void RaiseEvent(InputEventType type, Vector2 position)
    {
        System.Action<Vector2> handlers;
        if (mHandlers.TryGetValue(type, out handlers) && handlers != null)
        {
            handlers(position);
        }
    }
}
