// Stands in for the Unity engine's player loop: the host's handle to run frames. It sends the message
// methods (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnApplicationQuit, OnPostRender),
// runs coroutines and carries out queued Destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static long s_Frame;
        internal static double s_Time;
        internal static bool s_QuitRequested;
        static bool s_QuitSent;

        // Awoken, not yet destroyed behaviours, in the order they woke (the Update order).
        static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();

        /// <summary>How many errors were logged (Debug.LogError and exceptions thrown by messages or coroutines).</summary>
        public static int ErrorCount { get; internal set; }

        /// <summary>Runs one frame: pending Starts, Update, coroutines, Destroys, end of frame.</summary>
        public static void Step(float deltaTime)
        {
            // Each Step is one frame with a fixed deltaTime. There is no FixedUpdate or LateUpdate
            // pass here, unlike Unity's player loop.
            s_Frame++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            s_Time += Time.deltaTime;

            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] starting = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in starting)
                {
                    if (mb.m_Started || !mb.m_EnabledState) continue;
                    mb.m_Started = true;
                    Send(mb, Messages.Of(mb).Start);
                }
            }

            // Update runs in the order behaviours woke. Unity does not promise any order unless a
            // script execution order is set.
            foreach (MonoBehaviour mb in s_Live.ToArray())
                if (mb.m_Started && mb.m_EnabledState) Send(mb, Messages.Of(mb).Update);

            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_WaitEndOfFrame || c.m_WaitFor != null || c.m_YieldFrame == s_Frame) continue;
                if (s_Time + 1e-6 < c.m_WaitUntil) continue;
                if (c.m_Owner.gameObject.activeInHierarchy) c.Advance();
            }
            ProcessDestroys();

            foreach (MonoBehaviour mb in s_Live.ToArray())
            {
                MethodInfo postRender = Messages.Of(mb).OnPostRender;
                if (postRender == null || !mb.m_EnabledState) continue;
                Camera camera = mb.GetComponent<Camera>();
                if (camera != null && camera.enabled) Send(mb, postRender);
            }
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && c.m_WaitEndOfFrame) c.Advance();
            s_Coroutines.RemoveAll(c => c.m_Done);
            ProcessDestroys();

            if (s_QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (MonoBehaviour mb in s_Live.ToArray())
                    if (mb.gameObject.activeInHierarchy) Send(mb, Messages.Of(mb).OnApplicationQuit);
            }
        }

        /// <summary>Steps frames of deltaTime until the given seconds are spent or Application.Quit is called.</summary>
        public static void Run(float seconds, float deltaTime)
        {
            long frames = (long)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (long i = 0; i < frames && !s_QuitRequested; i++) Step(deltaTime);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            (owner.m_Coroutines ??= new List<Coroutine>()).Add(c);
            c.Advance();
            if (!c.m_Done) s_Coroutines.Add(c);
            owner.m_Coroutines.RemoveAll(x => x.m_Done);
            return c;
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            if (mb.m_Coroutines == null) return;
            foreach (Coroutine c in mb.m_Coroutines.ToArray()) c.Finish();
            mb.m_Coroutines.Clear();
        }

        /// <summary>Brings the behaviours of a hierarchy in line with its active state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Refresh(child.m_GameObject);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            GameObject go = mb.gameObject;
            if (!mb.m_Awoken && go.activeInHierarchy)
            {
                mb.m_Awoken = true;
                s_Live.Add(mb);
                Send(mb, Messages.Of(mb).Awake);
            }
            bool live = go.activeInHierarchy;
            if (live && mb.m_Enabled && !mb.m_EnabledState && !mb.m_Destroyed)
            {
                mb.m_EnabledState = true;
                if (!mb.m_Started) s_PendingStart.Add(mb);
                Send(mb, Messages.Of(mb).OnEnable);
            }
            else if ((!live || !mb.m_Enabled) && mb.m_EnabledState)
            {
                mb.m_EnabledState = false;
                Send(mb, Messages.Of(mb).OnDisable);
            }
            if (!live) StopCoroutines(mb);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] pending = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in pending) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            GameObject owner = obj as GameObject ?? (obj as Component)?.gameObject;
            if (owner != null && owner.m_IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (obj is GameObject go)
            {
                DestroyHierarchy(go);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                c.gameObject.m_Components.Remove(c);
                DestroyComponent(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyHierarchy(child.m_GameObject);
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnabledState)
                {
                    mb.m_EnabledState = false;
                    Send(mb, Messages.Of(mb).OnDisable);
                }
                StopCoroutines(mb);
                if (mb.m_Awoken) Send(mb, Messages.Of(mb).OnDestroy);
                s_Live.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        static void Send(MonoBehaviour mb, MethodInfo method)
        {
            if (method == null) return;
            try { method.Invoke(mb, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        }

        /// <summary>Logs an exception the way the engine does, as an error, and goes on.</summary>
        internal static void LogException(Exception e)
            => Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        /// <summary>The message methods of one component type, found by name on the type or its bases.</summary>
        sealed class Messages
        {
            static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

            /// <summary>
            /// Only these eight messages are ever sent. Unity also sends LateUpdate, FixedUpdate,
            /// OnGUI and others, which a behaviour never receives here.
            /// </summary>
            public MethodInfo Awake, Start, Update, OnEnable, OnDisable, OnDestroy, OnApplicationQuit, OnPostRender;

            public static Messages Of(MonoBehaviour mb)
            {
                Type type = mb.GetType();
                if (s_Cache.TryGetValue(type, out Messages m)) return m;
                m = new Messages
                {
                    Awake = Find(type, "Awake"), Start = Find(type, "Start"), Update = Find(type, "Update"),
                    OnEnable = Find(type, "OnEnable"), OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"), OnPostRender = Find(type, "OnPostRender"),
                };
                s_Cache[type] = m;
                return m;
            }

            static MethodInfo Find(Type type, string name)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                    // Only a void method is accepted, so a Start declared as IEnumerator never
                    // runs here, whereas Unity runs it as a coroutine.
                    if (method != null && method.ReturnType == typeof(void)) return method;
                }
                return null;
            }
        }
    }
}
