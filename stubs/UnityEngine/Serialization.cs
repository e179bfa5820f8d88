// Stands in for the Unity engine's serialization rules: which fields of a component are serialized
// (copied by Instantiate, set from Resources data, filled on prefab copies), and how values copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>A type of the game's own (not the engine stand-in's and not the framework's).</summary>
        internal static bool IsGameType(Type t)
        {
            Assembly a = t.Assembly;
            if (a == s_Engine || a == typeof(object).Assembly) return false;
            string n = a.GetName().Name;
            return !(n.StartsWith("System", StringComparison.Ordinal) || n.StartsWith("Microsoft", StringComparison.Ordinal)
                || n == "netstandard" || n == "mscorlib");
        }

        // The object model's own bookkeeping: handled by the cloner itself, never copied field by field.
        static bool IsCoreType(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);

        /// <summary>
        /// The serialized fields of a component or [Serializable] class, through its class chain: for the
        /// game's classes the public and [SerializeField] fields, for the engine's own classes every field
        /// (their whole state), in both cases only fields of a type the engine serializes.
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
            {
                bool game = IsGameType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType)) continue;
                    if (game && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    list.Add(f);
                }
            }
            cached = list.ToArray();
            s_Fields[type] = cached;
            return cached;
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            foreach (FieldInfo f in Fields(type))
                if (f.Name == name) return f;
            return null;
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == s_Engine) return true;
            return IsGameType(t) && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>Copies a serialized value: references found in the map go to their copies, arrays, lists and plain classes are copied.</summary>
        internal static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Copy(array.GetValue(i), map, depth), i);
                    return newArray;
            }
            Type t = value.GetType();
            if (IsList(t))
            {
                var newList = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) newList.Add(Copy(item, map, depth));
                return newList;
            }
            if (!IsGameType(t) || depth > 10) return value;
            object result = t.IsValueType ? RuntimeHelpers.GetObjectValue(value) : CreateInstance(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(result, Copy(f.GetValue(value), map, depth + 1));
            return result;
        }

        internal static object CreateInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>A blank asset (Sprite, Texture, Material...): made with its smallest constructor, default arguments.</summary>
        internal static Object CreateBlank(Type t, string name)
        {
            if (t.IsAbstract) return null;
            ConstructorInfo best = null;
            foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
            if (best == null) return null;
            ParameterInfo[] ps = best.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            var blank = (Object)best.Invoke(args);
            blank.m_Name = name;
            return blank;
        }
    }
}
