using System;
using System.Collections.Generic;

/// <summary>
/// Named events whose listeners are registered with an id. DispatchEvent calls each listener of
/// that name with the id it was registered with, so one handler can serve several sources.
/// </summary>
public class EventDispatcher2
{
    private struct Listener
    {
        public Action<int> mHandler;
        public int mId;
    }

    private Dictionary<string, List<Listener>> mListeners = new Dictionary<string, List<Listener>>();

    public EventDispatcher2()
    {
    }

    public void AddEventListener(string type, Action<int> handler, int id)
    {
        List<Listener> listeners;
        if (!mListeners.TryGetValue(type, out listeners))
        {
            listeners = new List<Listener>();
            mListeners[type] = listeners;
        }

        if (listeners.FindIndex(l => l.mHandler == handler && l.mId == id) < 0)
        {
            listeners.Add(new Listener { mHandler = handler, mId = id });
        }
    }

    public void RemoveEventListener(string type, Action<int> handler, int id)
    {
        List<Listener> listeners;
        if (mListeners.TryGetValue(type, out listeners))
        {
            listeners.RemoveAll(l => l.mHandler == handler && l.mId == id);
        }
    }

    public void DispatchEvent(string type)
    {
        List<Listener> listeners;
        if (mListeners.TryGetValue(type, out listeners))
        {
            foreach (Listener listener in listeners.ToArray())
            {
                listener.mHandler(listener.mId);
            }
        }
    }
}
