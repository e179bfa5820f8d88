// Stands in for the Unity engine's Resources: loads assets by path from Resources/<path>.json beside the
// program (format: DESIGN.md "Resources"). A prefab or data asset is a template GameObject that is an
// asset: it never wakes or updates; Instantiate makes live copies of it. A reference that starts with
// '#' names an object inside the same prefab by its path from the root ("#" alone is the root), as a
// prefab's own references do in the engine; Instantiate points such references at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static bool s_ScannedFolder;

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => LoadTemplate(path);

        public static T Load<T>(string path) where T : Object => (T)LoadAs(path, typeof(T));

        /// <summary>Every asset directly in the folder that is (or holds) a T, in file name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            string folder = Path.Combine(Root, path);
            // Only a folder is read here: a path that names a single asset gives an empty array,
            // whereas Unity's LoadAll returns the assets stored in that file.
            if (!Directory.Exists(folder)) return result.ToArray();
            string[] files = Directory.GetFiles(folder, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
                if (LoadAs(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file), typeof(T)) is T asset)
                    result.Add(asset);
            return result.ToArray();
        }

        /// <summary>Loaded assets stay cached for the process, so there is nothing to unload.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        static Object LoadAs(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return LoadTemplate(path);
            if (typeof(Component).IsAssignableFrom(type)) return LoadTemplate(path)?.FindComponent(type);
            string key = path + "|" + type.FullName;
            if (s_Assets.TryGetValue(key, out Object asset)) return asset;
            // Any type other than a GameObject or a Component is made by Serialization.CreateBlank
            // from the type and the file name, and the file is only checked for existence, never
            // read into it, unlike Unity, which loads the asset's stored data; that one object is
            // then cached for the path and type.
            asset = File.Exists(FileOf(path)) ? Serialization.CreateBlank(type, Path.GetFileName(path)) : null;
            s_Assets[key] = asset;
            return asset;
        }

        static string FileOf(string path) => Path.Combine(Root, path + ".json");

        static GameObject LoadTemplate(string path)
        {
            if (s_Templates.TryGetValue(path, out GameObject template)) return template;
            string file = FileOf(path);
            if (!File.Exists(file))
            {
                s_Templates[path] = null;
                return null;
            }
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            // Cached before it is built, so references back to this path find it.
            template = new GameObject(Path.GetFileName(path)) { m_IsAsset = true };
            s_Templates[path] = template;
            // Members are set once the whole tree exists, so they may name objects inside it.
            var members = new List<(Component, JsonElement)>();
            Build(template, doc.RootElement, path, members);
            foreach ((Component c, JsonElement entry) in members)
                foreach (JsonProperty p in entry.EnumerateObject())
                    if (p.Name != "type") SetMember(c, p.Name, p.Value, path, template);
            return template;
        }

        static void Build(GameObject go, JsonElement e, string path, List<(Component, JsonElement)> members)
        {
            var made = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            JsonElement components = default, children = default;
            foreach (JsonProperty p in e.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "name": go.m_Name = p.Value.GetString(); break;
                    case "active": go.m_ActiveSelf = p.Value.GetBoolean(); break;
                    case "layer": go.layer = p.Value.GetInt32(); break;
                    case "position":
                    case "localPosition": go.m_Transform.localPosition = (Vector3)Convert(p.Value, typeof(Vector3), path); break;
                    case "localScale": go.m_Transform.localScale = (Vector3)Convert(p.Value, typeof(Vector3), path); break;
                    case "localEulerAngles": go.m_Transform.localEulerAngles = (Vector3)Convert(p.Value, typeof(Vector3), path); break;
                    case "components": components = p.Value; break;
                    case "children": children = p.Value; break;
                    default: Debug.LogError("Resources/" + path + ": unknown key '" + p.Name + "'"); break;
                }
            }
            if (go.m_Transform.m_Parent is RectTransform) go.EnsureRectTransform();
            if (components.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement entry in components.EnumerateArray())
                {
                    string typeName = entry.GetProperty("type").GetString();
                    Type type = FindComponentType(typeName);
                    if (type == null) { Debug.LogError("Resources/" + path + ": unknown component type '" + typeName + "'"); continue; }
                    // A component a RequireComponent already added is the one the entry describes.
                    Component c = go.FindComponent(type);
                    if (c == null || c.GetType() != type || made.Contains(c)) c = go.AddComponent(type);
                    made.Add(c);
                    members.Add((c, entry));
                }
            }
            if (children.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement childElement in children.EnumerateArray())
                {
                    var child = new GameObject("GameObject") { m_IsAsset = true };
                    child.m_Transform.m_Parent = go.m_Transform;
                    go.m_Transform.m_Children.Add(child.m_Transform);
                    Build(child, childElement, path, members);
                }
            }
        }

        /// <summary>Sets a serialized field by name (for the engine's own classes, a settable property too).</summary>
        static void SetMember(object target, string name, JsonElement value, string path, GameObject root)
        {
            Type type = target.GetType();
            FieldInfo f = Serialization.FindField(type, name);
            if (f != null) { f.SetValue(target, Convert(value, f.FieldType, path, root)); return; }
            PropertyInfo p = Serialization.IsGameType(type) ? null : type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, path, root)); return; }
            Debug.LogError("Resources/" + path + ": " + type.Name + " has no serialized field '" + name + "'");
        }

        static object Convert(JsonElement v, Type t, string path, GameObject root = null)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t))
            {
                string assetPath = v.GetString();
                if (root != null && assetPath.StartsWith("#", StringComparison.Ordinal))
                {
                    Transform inside = assetPath.Length == 1 ? root.m_Transform : root.m_Transform.Find(assetPath.Substring(1));
                    Object found = inside == null ? null : t == typeof(GameObject) ? inside.m_GameObject : t == typeof(Object) ? (Object)inside.m_GameObject : inside.m_GameObject.FindComponent(t);
                    if (found == null) Debug.LogError("Resources/" + path + ": no " + t.Name + " at '" + assetPath + "'");
                    return found;
                }
                Object asset = LoadAs(assetPath, t);
                // Art the data names but that is not shipped is a blank placeholder.
                if (asset == null && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
                    asset = Serialization.CreateBlank(t, Path.GetFileName(assetPath));
                if (asset == null) Debug.LogError("Resources/" + path + ": no asset '" + assetPath + "' for a " + t.Name);
                return asset;
            }
            if (t.IsArray || Serialization.IsList(t))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (JsonElement item in v.EnumerateArray()) items.Add(Convert(item, element, path, root));
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                // [x, y], [x, y, z], [r, g, b, a]...: the struct's constructor taking that many floats.
                var args = new List<object>();
                foreach (JsonElement item in v.EnumerateArray()) args.Add((float)item.GetDouble());
                foreach (ConstructorInfo c in t.GetConstructors())
                {
                    ParameterInfo[] ps = c.GetParameters();
                    if (ps.Length == args.Count && Array.TrueForAll(ps, p => p.ParameterType == typeof(float)))
                        return c.Invoke(args.ToArray());
                }
            }
            else if (v.ValueKind == JsonValueKind.Object)
            {
                object instance = Serialization.CreateInstance(t);
                foreach (JsonProperty p in v.EnumerateObject()) SetMember(instance, p.Name, p.Value, path, root);
                return instance;
            }
            Debug.LogError("Resources/" + path + ": cannot read " + v.GetRawText() + " as a " + t.Name);
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        /// <summary>A component type by full or simple name, among the loaded assemblies (the game's before the engine's).</summary>
        static Type FindComponentType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found)) return found;
            found = Search(name);
            if (found == null && !s_ScannedFolder)
            {
                // The game's assembly may not be loaded yet when a host loads resources first.
                s_ScannedFolder = true;
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try { Assembly.LoadFrom(dll); } catch (Exception) { }
                }
                found = Search(name);
            }
            s_Types[name] = found;
            return found;
        }

        static Type Search(string name)
        {
            Type best = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) continue;
                    if (t.FullName == name) return t;
                    if (t.Name == name && (best == null || Serialization.IsGameType(t))) best = t;
                }
            }
            return best;
        }
    }
}
