// Stand-in for Unity's AssetBundle (reads the text placeholder of src/medicassets) and Addressables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string> lines = new Dictionary<string, string>();
        private readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        // One asset a line: <path> [<Component> ...] [| <child>[:<Component>+<Component>] ...]
        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream == null) return null;
            var bundle = new AssetBundle();
            foreach (var line in new StreamReader(stream).ReadToEnd().Split('\n').Select(l => l.Trim()))
                if (line.Length > 0 && !line.StartsWith("#")) bundle.lines[line.Split(' ')[0].ToLowerInvariant()] = line;
            return bundle;
        }

        public string[] GetAllAssetNames() => lines.Keys.ToArray();

        public T LoadAsset<T>(string name) where T : Object
        {
            string wanted = name.ToLowerInvariant();
            string path = lines.Keys.FirstOrDefault(p => Path.GetFileName(p) == wanted || Path.GetFileNameWithoutExtension(p) == wanted);
            if (path == null) return null;
            if (!loaded.TryGetValue((path, typeof(T)), out var asset))
                loaded[(path, typeof(T))] = asset = Build(lines[path], typeof(T));
            return asset as T;
        }

        private static Object Build(string line, Type wanted)
        {
            var parts = line.Split('|');
            var words = parts[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string assetName = Path.GetFileNameWithoutExtension(words[0]);
            switch (Path.GetExtension(words[0]))
            {
                case ".mat": return new Material((Shader)null) { name = assetName };
                case ".png": return wanted == typeof(Sprite) ? new Sprite { name = assetName } : (Object)new Texture { name = assetName };
            }
            var root = new GameObject(assetName, true);
            AddComponents(root, words.Skip(1));
            if (parts.Length > 1)
            {
                var pairs = new List<RoR2.ChildLocator.NameTransformPair>();
                foreach (var child in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var nameAndTypes = child.Split(':');
                    var go = new GameObject(nameAndTypes[0]);
                    go.transform.SetParent(root.transform);
                    if (nameAndTypes.Length > 1) AddComponents(go, nameAndTypes[1].Split('+'));
                    pairs.Add(new RoR2.ChildLocator.NameTransformPair { name = go.name, transform = go.transform });
                }
                root.AddComponent<RoR2.ChildLocator>().transformPairs = pairs.ToArray();
            }
            return root;
        }

        private static Type[] Types(System.Reflection.Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        private static void AddComponents(GameObject go, IEnumerable<string> typeNames)
        {
            foreach (var typeName in typeNames)
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                    .First(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
                var c = go.AddComponent(type);
                if (c is Renderer r) r.sharedMaterial = new Material((Shader)null) { name = go.name };
            }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// Unlike Addressables, which looks the key up in its catalog and loads asynchronously,
        /// this stub casts the key to string, so any other key type throws. It then builds or
        /// fetches the asset at once through LegacyResourcesAPI.Load.
        /// </summary>
        public static ResourceManagement.AsyncOperations.AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object =>
            new ResourceManagement.AsyncOperations.AsyncOperationHandle<T>(RoR2.LegacyResourcesAPI.Load<T>((string)key));
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;
        public AsyncOperationHandle(T result) { this.result = result; }
        /// <summary>
        /// Returns the stored result at once, because nothing is pending, where Unity's handle
        /// blocks until the load ends.
        /// </summary>
        public T WaitForCompletion() => result;
    }
}
