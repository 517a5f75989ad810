// Stand-in for Unity's Resources: Load(path) reads Assets/Resources/<path>.* beside the build. A
// ".prefab" file is a placeholder prefab in plain text (no art): one line per object, indented two
// spaces per level ("Name [active=false] [layer=n] [tag=t]"), and "+Type field=value ..." lines add a
// component to the object above. A field naming a GameObject or component takes a path of child
// names from the prefab's root ("." is the root; lists take paths separated by commas). Any other
// file is a TextAsset. A path with no file gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, string> files;
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The object is loaded by path alone and then cast, so an object of another type at that
        /// path gives null. Unity's Load&lt;T&gt; instead looks for an object of type T at the
        /// path.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object cached)) return cached;
            if (files == null)
            {
                files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string root = Path.Combine(Application.dataPath, "Resources");
                if (Directory.Exists(root))
                    foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                        // Files are keyed by their path without the extension, so when two files
                        // differ only in extension, just one of them is kept. Unity keeps both and
                        // tells them apart by type.
                        files[rel.Substring(0, rel.Length - Path.GetExtension(rel).Length)] = f;
                    }
            }
            if (!files.TryGetValue(path, out string file)) return null;
            Object result = file.EndsWith(".prefab")
                ? (Object)Prefab.Parse(File.ReadAllLines(file))
                : new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file), bytes = File.ReadAllBytes(file) };
            loaded[path] = result;
            return result;
        }

        internal static void Clear() => loaded.Clear();
    }

    static class Prefab
    {
        public static GameObject Parse(string[] lines)
        {
            var stack = new List<GameObject>();
            var fields = new List<KeyValuePair<Component, string[]>>();
            GameObject root = null;
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart().Length) / 2;
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words[0].StartsWith("+"))
                {
                    GameObject owner = stack[depth - 1];
                    Component c = words[0] == "+Transform" ? owner.transform : owner.AddComponent(FindType(words[0].Substring(1)));
                    fields.Add(new KeyValuePair<Component, string[]>(c, words.Skip(1).ToArray()));
                    continue;
                }
                var go = new GameObject(words[0], true);
                if (depth == 0) root = go;
                else go.transform.SetParent(stack[depth - 1].transform);
                if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                foreach (string w in words.Skip(1))
                {
                    string[] kv = w.Split('=');
                    if (kv[0] == "active") go.SetActive(bool.Parse(kv[1]));
                    else if (kv[0] == "layer") go.layer = int.Parse(kv[1]);
                    else if (kv[0] == "tag") go.tag = kv[1];
                }
            }
            foreach (KeyValuePair<Component, string[]> f in fields)
                foreach (string w in f.Value)
                {
                    int eq = w.IndexOf('=');
                    Assign(f.Key, w.Substring(0, eq), w.Substring(eq + 1), root);
                }
            return root;
        }

        static Type FindType(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in SafeTypes(a))
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return t;
            throw new InvalidOperationException("Prefab component type not found: " + name);
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        static void Assign(Component c, string member, string text, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = c.GetType().GetField(member, flags);
            PropertyInfo p = f == null ? c.GetType().GetProperty(member, flags) : null;
            Type type = f != null ? f.FieldType : p.PropertyType;
            object value = Convert(type, text, root);
            if (f != null) f.SetValue(c, value); else p.SetValue(c, value);
        }

        static object Convert(Type type, string text, GameObject root)
        {
            if (type == typeof(GameObject)) return Resolve(root, text);
            if (typeof(Component).IsAssignableFrom(type)) return Resolve(root, text).GetComponent(type);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                string[] parts = text.Split(',');
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (string part in parts) list.Add(Convert(item, part, root));
                if (!type.IsArray) return list;
                Array array = Array.CreateInstance(item, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type == typeof(Vector3))
            {
                float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type.IsEnum) return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static GameObject Resolve(GameObject root, string path)
        {
            if (path == ".") return root;
            Transform t = root.transform.Find(path);
            if (t == null) throw new InvalidOperationException("Prefab path not found: " + path + " in " + root.name);
            return t.gameObject;
        }
    }
}
