// Stand-in for UnityEngine.Resources: prefabs built from the prefab table (Prefabs.txt) as templates, serialized fields filled with blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>"Prefabs/..." gives the prefab template from the table (null if absent); the app loads nothing else.</summary>
        public static Object Load(string path)
        {
            return path.StartsWith("Prefabs/") ? Tables.Template(path.Substring("Prefabs/".Length)) : null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
    }

    internal sealed class TableEntry
    {
        public string Name;
        public readonly List<ComponentSpec> Components = new List<ComponentSpec>();
    }

    internal sealed class ComponentSpec
    {
        public string Type;
        public readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>();
        public readonly Dictionary<string, List<string>> Extras = new Dictionary<string, List<string>>();
        public readonly Dictionary<string, string> Parents = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Clicks = new Dictionary<string, string>();
    }

    /// <summary>The prefab and scene tables, the prefab templates and the placeholder rules.</summary>
    internal static class Tables
    {
        internal static readonly Dictionary<string, TableEntry> s_Prefabs = new Dictionary<string, TableEntry>();
        internal static readonly List<TableEntry> s_Scenes = new List<TableEntry>();
        private static readonly Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private const int MaxDepth = 3;

        internal static void Load(string dir)
        {
            s_Prefabs.Clear();
            s_Scenes.Clear();
            s_Templates.Clear();
            s_Types.Clear();
            foreach (TableEntry e in Parse(Path.Combine(dir, "Prefabs.txt"))) s_Prefabs[e.Name] = e;
            s_Scenes.AddRange(Parse(Path.Combine(dir, "Scenes.txt")));
        }

        private static List<TableEntry> Parse(string file)
        {
            var result = new List<TableEntry>();
            if (!File.Exists(file)) return result;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int colon = line.IndexOf(':');
                if (line.Length == 0 || line.StartsWith("#") || colon < 0) continue;
                var entry = new TableEntry { Name = line.Substring(0, colon).Trim() };
                foreach (string token in line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = token.IndexOf('='), plus = token.IndexOf('+'), gt = token.IndexOf('>');
                    ComponentSpec last = entry.Components.Count > 0 ? entry.Components[entry.Components.Count - 1] : null;
                    if (eq > 0 && last != null)
                    {
                        last.Prefabs[token.Substring(0, eq)] = token.Substring(eq + 1).Split(',');
                    }
                    else if (plus > 0 && last != null)
                    {
                        string field = token.Substring(0, plus);
                        if (!last.Extras.ContainsKey(field)) last.Extras[field] = new List<string>();
                        last.Extras[field].Add(token.Substring(plus + 1));
                    }
                    else if (gt > 0 && last != null)
                    {
                        last.Clicks[token.Substring(0, gt)] = token.Substring(gt + 1);
                    }
                    else if (token.IndexOf('.') > 0 && last != null)
                    {
                        last.Parents[token.Substring(token.IndexOf('.') + 1)] = token.Substring(0, token.IndexOf('.'));
                    }
                    else
                    {
                        entry.Components.Add(new ComponentSpec { Type = token });
                    }
                }
                result.Add(entry);
            }
            return result;
        }

        /// <summary>A component type by its simple name: the app's assembly first, then the engine, then other loaded assemblies (the app's references loaded).</summary>
        internal static Type FindType(string name)
        {
            if (s_Types.Count == 0)
            {
                var assemblies = new List<Assembly>();
                try
                {
                    Assembly app = Assembly.Load("QuavoTo");
                    assemblies.Add(app);
                    foreach (AssemblyName n in app.GetReferencedAssemblies()) Assembly.Load(n);
                }
                catch (Exception) { }
                assemblies.Add(typeof(Object).Assembly);
                assemblies.AddRange(AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly).Assemblies);
                foreach (Assembly asm in assemblies)
                {
                    if (asm != typeof(Object).Assembly && Array.Find(asm.GetReferencedAssemblies(), n => n.Name == "UnityEngine") == null) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
                    }
                }
            }
            Type found;
            if (!s_Types.TryGetValue(name, out found)) Debug.LogError("Component type '" + name + "' named in the tables was not found.");
            return found;
        }

        internal static GameObject Template(string path)
        {
            GameObject go;
            if (s_Templates.TryGetValue(path, out go)) return go;
            TableEntry entry;
            if (!s_Prefabs.TryGetValue(path, out entry)) return null;
            bool prev = Lifecycle.s_BuildingTemplate;
            Lifecycle.s_BuildingTemplate = true;
            try
            {
                go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                s_Templates[path] = go;
                var made = new List<KeyValuePair<Component, ComponentSpec>>();
                foreach (ComponentSpec spec in entry.Components)
                {
                    Type t = FindType(spec.Type);
                    if (t != null) made.Add(new KeyValuePair<Component, ComponentSpec>(go.AddComponent(t), spec));
                }
                foreach (var p in made) Fill(p.Key, p.Value, 0);
            }
            finally
            {
                Lifecycle.s_BuildingTemplate = prev;
            }
            return go;
        }

        /// <summary>One root GameObject per component of the scene's line, named after the component; not yet in a scene.</summary>
        internal static List<GameObject> BuildScene(TableEntry entry)
        {
            var roots = new List<GameObject>();
            bool prev = Lifecycle.s_BuildingTemplate;
            Lifecycle.s_BuildingTemplate = true;
            try
            {
                foreach (ComponentSpec spec in entry.Components)
                {
                    Type t = FindType(spec.Type);
                    if (t == null) continue;
                    var go = new GameObject(spec.Type);
                    Fill(go.AddComponent(t), spec, 0);
                    roots.Add(go);
                }
            }
            finally
            {
                Lifecycle.s_BuildingTemplate = prev;
            }
            return roots;
        }

        /// <summary>As Unity's deserialization leaves a serialized component: prefab references from the table, empty strings and
        /// collections, and a blank placeholder for each null object reference declared in the app's classes; a child named in the
        /// table that is no field is made with its components.</summary>
        private static void Fill(Component c, ComponentSpec spec, int depth)
        {
            c.OnCreatedFromTable();
            var named = new HashSet<string>();
            if (spec != null) { named.UnionWith(spec.Prefabs.Keys); named.UnionWith(spec.Extras.Keys); named.UnionWith(spec.Parents.Keys); named.UnionWith(spec.Clicks.Keys); }
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Lifecycle.IsSerialized(f)) continue;
                    named.Remove(f.Name);
                    string[] paths;
                    if (spec != null && spec.Prefabs.TryGetValue(f.Name, out paths)) { f.SetValue(c, PrefabValue(f.FieldType, paths)); continue; }
                    if (f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    List<string> extras = null;
                    string parent = null;
                    if (spec != null) { spec.Extras.TryGetValue(f.Name, out extras); spec.Parents.TryGetValue(f.Name, out parent); }
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (Lifecycle.IsList(ft) || (Lifecycle.IsSerializableClass(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)) f.SetValue(c, Activator.CreateInstance(ft, true));
                    else if (typeof(Object).IsAssignableFrom(ft) && depth <= MaxDepth) f.SetValue(c, Placeholder(c, f.Name, ft, extras, depth, parent));
                    string click;
                    if (spec != null && spec.Clicks.TryGetValue(f.Name, out click)) ((UI.Button)f.GetValue(c)).onClick.m_PersistentCalls.Add(new KeyValuePair<Object, string>(c, click));
                }
            }
            foreach (string n in named)
            {
                // "name+Component" with no such field: a child of that name that the code finds by name (transform.Find)
                if (spec.Extras.ContainsKey(n) && !spec.Prefabs.ContainsKey(n)) Placeholder(c, n, typeof(GameObject), spec.Extras[n], depth);
                else Debug.LogError("The tables name a field '" + n + "' that " + c.GetType().Name + " does not serialize.");
            }
        }

        private static object Placeholder(Component owner, string name, Type type, List<string> extras, int depth, string parent = null)
        {
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Blank();
            if (type == typeof(Material)) return new Material(Shader.Find("Sprites/Default"));
            if (type == typeof(Sprite)) return Sprite.Create(Texture2D.Blank(), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            bool isComponent = typeof(Component).IsAssignableFrom(type);
            if (!isComponent && type != typeof(GameObject))
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
                return Activator.CreateInstance(type);
            }
            if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            // "Parent.field": the placeholder sits in the owner's child Parent (another field's placeholder, or a new child)
            Transform at = parent == null ? owner.transform : owner.transform.Find(parent);
            if (at == null) { at = new GameObject(parent).m_Transform; at.SetParent(owner.transform, false); }
            bool plain = type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type);
            var child = plain && owner.transform.Find(name) != null ? owner.transform.Find(name).gameObject : new GameObject(name);
            child.m_Transform.SetParent(at, false);
            object value = !plain ? AddFilled(child, type, depth) : type == typeof(GameObject) ? child : (object)child.transform;
            if (extras != null)
            {
                foreach (string extra in extras)
                {
                    Type et = FindType(extra);
                    if (et != null) AddFilled(child, et, depth);
                }
            }
            return value;
        }

        private static Component AddFilled(GameObject go, Type type, int depth)
        {
            Component c = go.AddComponent(type);
            Fill(c, null, depth + 1);
            return c;
        }

        private static object PrefabValue(Type type, string[] paths)
        {
            if (type.IsArray || Lifecycle.IsList(type))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new ArrayList();
                foreach (string p in paths) items.Add(PrefabRef(et, p));
                if (type.IsArray) return items.ToArray(et);
                var list = (IList)Activator.CreateInstance(type);
                foreach (object o in items) list.Add(o);
                return list;
            }
            return PrefabRef(type, paths[0]);
        }

        private static object PrefabRef(Type type, string path)
        {
            if (path.Length == 0) return null;  // "field=": a reference left at None in the editor
            GameObject t = Template(path);
            if (t == null) { Debug.LogError("Prefab '" + path + "' named in the tables is not in Prefabs.txt."); return null; }
            if (type.IsAssignableFrom(typeof(GameObject))) return t;
            return typeof(Component).IsAssignableFrom(type) ? t.GetComponent(type) : null;
        }
    }
}
