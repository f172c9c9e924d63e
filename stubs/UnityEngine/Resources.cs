// Stand-in for UnityEngine.Resources: loads files under 001_Assets/Resources (Engine.ResourcesPath); where no file stands
// behind a path it hands out a blank placeholder for the missing art (a prefab GameObject carrying the component named after
// the path, or the requested component; a blank instance of other asset types), but null for a prefab that a folder of prefab
// content lacks (as Unity gives null for what no asset holds). A <path>.prefab.json beside it holds the prefab content that
// no placeholder rule gives (Engine.AddContent).
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            if (type == typeof(Object))
            {
                type = null;
            }
            var key = path + "|" + type;
            if (_cache.TryGetValue(key, out var cached) && cached)
            {
                return cached;
            }
            var loaded = LoadNew(path, type);
            if (loaded != null)
            {
                _cache[key] = loaded;
            }
            return loaded;
        }

        static Object LoadNew(string path, Type type)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var file = FindFile(path);
            if (file != null && (type == null || type == typeof(TextAsset)))
            {
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (type == typeof(TextAsset))
            {
                return null;
            }
            if (type == null || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var content = FindFile(path + ".prefab");
                // A folder of prefab content holds the game's prefabs: a prefab it lacks, that no class is named after, is none (null, as in Unity).
                if ((type == null || type == typeof(GameObject)) && content == null && Engine.FindBehaviourType(name) == null && HoldsContent(path))
                {
                    return null;
                }
                var go = Engine.NewPlaceholder(name, type, content);
                return type == null || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            try
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                // A file behind the path is the asset's source (a Spine skeleton's JSON): its TextAsset field takes it.
                var source = file == null ? null : type.GetFields().FirstOrDefault(f => f.FieldType == typeof(TextAsset));
                source?.SetValue(asset, new TextAsset(File.ReadAllBytes(file)) { name = name });
                return asset;
            }
            catch (Exception e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static bool HoldsContent(string path)
        {
            var dir = Engine.ResourcesPath == null ? null : Path.GetDirectoryName(Path.Combine(Engine.ResourcesPath, path));
            return dir != null && Directory.Exists(dir) && Directory.EnumerateFiles(dir, "*.prefab.json").Any();
        }

        internal static string FindFile(string path)
        {
            var root = Engine.ResourcesPath;
            var dir = root == null ? null : Path.GetDirectoryName(Path.Combine(root, path));
            if (dir == null || !Directory.Exists(dir))
            {
                return null;
            }
            var name = Path.GetFileName(path);
            return Directory.GetFiles(dir)
                .Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var root = Engine.ResourcesPath;
            var dir = root == null ? null : Path.Combine(root, path);
            if (dir == null || !Directory.Exists(dir))
            {
                return new T[0];
            }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta", StringComparison.Ordinal))
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'))
                .Distinct()
                .OrderBy(p => p, StringComparer.Ordinal)
                .Select(Load<T>)
                .Where(o => o != null)
                .ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, null);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1f };
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in _cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
            {
                _cache.Remove(key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }
}
