// Stands in for the Unity engine's GameObject: a named node holding components (a Transform first),
// with active state and the GetComponent family.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a game object's components in a list, its Transform first, and answers the
    /// GetComponent family by walking that list in order and, for the children and parent searches,
    /// the Transform tree. Adding a component first adds any missing non-abstract type its
    /// RequireComponent attributes name, swapping the Transform for a RectTransform where one is
    /// required. A new MonoBehaviour and every actual SetActive change are passed to
    /// EngineHost.Refresh.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // Assets (Resources templates, and copies still being built) never wake or update.
        internal bool m_IsAsset;
        // Made from a prefab asset: copies of it get the prefab filling too.
        internal bool m_FromPrefab;

        public int layer;

        public GameObject(string name)
        {
            m_Name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    GameObject go = t.m_GameObject;
                    if (!go.m_ActiveSelf || go.m_IsAsset) return false;
                }
                return true;
            }
        }

        // Active along the parent chain, ignoring the asset mark (what includeInactive filters on).
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (Type required in RequiredTypes(type))
            {
                if (required == typeof(RectTransform)) EnsureRectTransform();
                else if (!required.IsAbstract && FindComponent(required) == null) AddComponent(required);
            }
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) return EnsureRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.Refresh(mb);
            return c;
        }

        // Swaps the plain Transform for a RectTransform that takes over its place and values.
        internal RectTransform EnsureRectTransform()
        {
            if (m_Transform is RectTransform rt) return rt;
            Transform old = m_Transform;
            rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyLocalFrom(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            return rt;
        }

        static readonly Dictionary<Type, List<Type>> s_Required = new Dictionary<Type, List<Type>>();

        // The types named by [RequireComponent] on the type and its bases.
        static List<Type> RequiredTypes(Type type)
        {
            if (s_Required.TryGetValue(type, out var list)) return list;
            list = new List<Type>();
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null) list.Add(r.m_Type0);
            s_Required[type] = list;
            return list;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) result.Add(t);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            if (includeInactive || ActiveChain) Collect(m_Transform, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            foreach (Component c in t.m_GameObject.m_Components)
                if (c is T found) result.Add(found);
            foreach (Transform child in t.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.ActiveChain) continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }
}
