using System;
using System.Collections.Generic;

/// <summary>
/// Named events with plain listeners. A listener is added once per event name; DispatchEvent calls
/// every listener of that name in the order they were added.
/// </summary>
public class EventDispatcher
{
    private Dictionary<string, List<Action>> mListeners = new Dictionary<string, List<Action>>();

    public EventDispatcher()
    {
    }

    public void AddEventListener(string type, Action listener)
    {
        List<Action> listeners;
        if (!mListeners.TryGetValue(type, out listeners))
        {
            listeners = new List<Action>();
            mListeners[type] = listeners;
        }

        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void RemoveEventListener(string type, Action listener)
    {
        List<Action> listeners;
        if (mListeners.TryGetValue(type, out listeners))
        {
            listeners.Remove(listener);
        }
    }

    /// <summary>
    /// Listeners may add or remove listeners while this runs; the ones present when it started are
    /// called.
    /// </summary>
    public void DispatchEvent(string type)
    {
        List<Action> listeners;
        if (mListeners.TryGetValue(type, out listeners))
        {
            foreach (Action listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}
