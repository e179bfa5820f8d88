// Stands in for the Unity engine's Instantiate: a deep copy of a whole hierarchy with its serialized
// fields, references inside the copy remapped to the copies. Copies of prefab assets also get the
// prefab filling (DESIGN.md "Two rules", rule 1) that stands in for the wiring of unwritten prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int kFillDepth = 4;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool fromPrefab = source.m_IsAsset || source.m_FromPrefab;
            GameObject root = CopyTree(source, null, map, fromPrefab);
            root.m_Name = source.m_Name + "(Clone)";
            // The copy stays an asset (asleep) while it is built.
            root.m_IsAsset = true;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    foreach (FieldInfo f in Serialization.Fields(c.GetType()))
                        f.SetValue(pair.Value, Serialization.Copy(f.GetValue(c), map, 0));
            if (fromPrefab)
                foreach (Component c in root.GetComponentsInChildren<Component>(true))
                    Fill(c, 1, new HashSet<Type>());
            if (parent) root.m_Transform.SetParent(parent, worldPositionStays);
            root.m_IsAsset = false;
            EngineHost.Refresh(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, bool fromPrefab)
        {
            var go = new GameObject(source.m_Name) { layer = source.layer, m_ActiveSelf = source.m_ActiveSelf, m_FromPrefab = fromPrefab };
            if (source.m_Transform is RectTransform) go.EnsureRectTransform();
            go.m_Transform.CopyLocalFrom(source.m_Transform);
            Attach(go, parent);
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
                CopyTree(child.m_GameObject, go.m_Transform, map, fromPrefab);
            return go;
        }

        static void Attach(GameObject go, Transform parent)
        {
            if (parent == null) return;
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
        }

        /// <summary>
        /// Fills each serialized reference field of the game's classes that is still null with a blank:
        /// a child named after the field holding a component of the field's type, a bare child for a
        /// GameObject, or a blank asset. A child of that name that the prefab already has is used (its
        /// component of the field's type, added if missing). The game's own components so used are filled in turn.
        /// </summary>
        static void Fill(Component component, int depth, HashSet<Type> filling)
        {
            Type type = component.GetType();
            if (!filling.Add(type)) return;
            foreach (FieldInfo f in Serialization.Fields(type))
            {
                Type ft = f.FieldType;
                if (!Serialization.IsGameType(f.DeclaringType) || !typeof(Object).IsAssignableFrom(ft) || f.GetValue(component) != null) continue;
                Object blank;
                GameObject child = FindChild(component.transform, f.Name);
                if (ft == typeof(GameObject)) blank = child ?? NewChild(component, f.Name);
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    Component found = child?.FindComponent(ft);
                    if (found == null)
                    {
                        if (ft.IsAbstract) continue;
                        found = (child ?? NewChild(component, f.Name)).AddComponent(ft);
                    }
                    blank = found;
                    if (depth < kFillDepth && Serialization.IsGameType(ft)) Fill(found, depth + 1, filling);
                }
                else blank = Serialization.CreateBlank(ft, f.Name);
                if (blank != null) f.SetValue(component, blank);
            }
            filling.Remove(type);
        }

        static GameObject FindChild(Transform parent, string name)
        {
            foreach (Transform t in parent.m_Children)
                if (t.m_GameObject.m_Name == name && !t.m_Destroyed) return t.m_GameObject;
            return null;
        }

        // A child under a RectTransform gets a RectTransform, as UI children do in the engine.
        static GameObject NewChild(Component owner, string name)
        {
            var child = new GameObject(name) { m_FromPrefab = true };
            Attach(child, owner.transform);
            if (owner.transform is RectTransform) child.EnsureRectTransform();
            return child;
        }
    }
}
