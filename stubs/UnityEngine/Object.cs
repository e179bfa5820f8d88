// Stands in for the Unity engine's UnityEngine.Object: names, Instantiate (deep copy), Destroy at
// frame end, DestroyImmediate, and the engine's null semantics for destroyed objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name;
        internal bool m_Destroyed;

        public string name
        {
            get { return this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        // A destroyed object compares equal to null and converts to false, as in the engine.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_Destroyed = false;
            return copy;
        }

        /// <summary>Queues the object for destruction at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineHost.QueueDestroy(obj);

        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays);
    }
}
