// Stand-in for the Unity engine API: Resources and TextAsset, read from the Resources folder the host names (EngineHost.SetPaths).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    /// <summary>
    /// Path "A/B" is the file A/B or A/B.&lt;ext&gt; under the Resources folder. GameObjects and components come from
    /// prefab files (see PrefabReader), ScriptableObjects from asset files in the same format, TextAssets from any
    /// other file's text; art and sound types give a blank object of the type when a file of that name exists.
    /// Each asset is loaded once and the same object is returned after.
    /// </summary>
    public static class Resources
    {
        internal static string s_Root = "Resources";
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, List<Object>> s_Files = new Dictionary<string, List<Object>>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string file = FindFile(path, type);
            if (file == null) return null;
            string ext = Path.GetExtension(file);
            if (type == typeof(Object)) type = ext == ".prefab" ? typeof(GameObject) : ext == ".asset" ? typeof(ScriptableObject) : typeof(TextAsset);

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = ReadFile(file).FirstOrDefault() as GameObject;
                return go == null || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Object asset = ReadFile(file).FirstOrDefault();
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            if (s_Cache.TryGetValue((file, type), out Object cached)) return cached;
            Object o = type == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file)) : (Object)Cloner.Create(type);
            o.name = Path.GetFileNameWithoutExtension(file);
            return s_Cache[(file, type)] = o;
        }

        /// <summary>Every asset of the type in the folder and its subfolders, by path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(s_Root, path);
            if (!Directory.Exists(dir)) { T one = Load<T>(path); return one != null ? new[] { one } : new T[0]; }
            var names = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta"))
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(s_Root, f), null).Replace('\\', '/'))
                .Distinct().OrderBy(n => n, StringComparer.Ordinal);
            var list = new List<T>();
            foreach (string n in names)
                if (Load(n, typeof(T)) is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>The objects of a scene's view file (templates), none if no such file ships.</summary>
        internal static List<Object> LoadScene(string path)
        {
            string file = FindFile(path, typeof(GameObject));
            return file == null ? new List<Object>() : ReadFile(file);
        }

        static List<Object> ReadFile(string file)
        {
            if (!s_Files.TryGetValue(file, out List<Object> objs))
                s_Files[file] = objs = PrefabReader.Read(file, Path.GetFileNameWithoutExtension(file));
            return objs;
        }

        /// <summary>The file for a path; a .prefab file for GameObjects and components, an .asset for ScriptableObjects.</summary>
        static string FindFile(string path, Type type)
        {
            string full = Path.Combine(s_Root, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") &&
                (Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            string want = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? ".prefab"
                : typeof(ScriptableObject).IsAssignableFrom(type) ? ".asset" : null;
            if (want != null) return files.FirstOrDefault(f => Path.GetExtension(f) == want);
            return files.FirstOrDefault(f => Path.GetExtension(f) != ".prefab" && Path.GetExtension(f) != ".asset") ?? files.FirstOrDefault();
        }
    }
}
