// Stand-in for the Unity engine: asset bundles and assets read from the stand-in's plain-text bundle files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// One asset line of a stand-in bundle file: "&lt;assetName&gt; &lt;TypeFullName&gt; [&lt;ComponentTypeFullName&gt; ...]".
    /// Blank lines and lines starting with '#' are skipped. The asset itself is made on first request.
    /// </summary>
    internal class AssetEntry
    {
        public string name;
        public Type type;
        public Type[] components;
        public Object asset;

        public static List<AssetEntry> Parse(string text)
        {
            var entries = new List<AssetEntry>();
            foreach (var line in text.Split('\n'))
            {
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || parts[0].StartsWith("#"))
                {
                    continue;
                }
                var types = parts.Skip(1).Select(FindType).ToArray();
                entries.Add(new AssetEntry { name = parts[0], type = types[0], components = types.Skip(1).ToArray() });
            }
            return entries;
        }

        /// <summary>The entry named name (any case) whose type is type or derives from it, else null.</summary>
        public static AssetEntry Find(List<AssetEntry> entries, string name, Type type)
        {
            return entries.FirstOrDefault(e => string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(e.type));
        }

        private static Type FindType(string fullName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("Stand-in bundle: unknown type " + fullName);
        }

        public Object Create()
        {
            Object created;
            if (type == typeof(GameObject))
            {
                created = GameObject.CreateAsset(name, components);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                created = ScriptableObject.CreateInstance(type);
            }
            else
            {
                created = (Object)Activator.CreateInstance(type);
                if (created is Sprite sprite)
                {
                    sprite.texture = new Texture2D { name = name };
                }
            }
            created.name = name;
            return created;
        }
    }

    public class AssetBundle : Object
    {
        private List<AssetEntry> _entries;

        internal AssetBundle(List<AssetEntry> entries)
        {
            _entries = entries;
        }

        /// <summary>Reads the file now (no bundle when it is missing); the request completes on the next frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            if (File.Exists(path))
            {
                request.assetBundle = new AssetBundle(AssetEntry.Parse(File.ReadAllText(path))) { name = Path.GetFileName(path) };
            }
            request.Finish();
            return request;
        }

        /// <summary>The asset named name whose type is T or derives from it, else null; made on first request.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            var entry = AssetEntry.Find(_entries, name, typeof(T));
            if (entry == null)
            {
                return null;
            }
            return (T)(entry.asset ??= entry.Create());
        }

        /// <summary>With true, the assets loaded from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var entry in _entries.Where(e => e.asset != null))
                {
                    Destroy(entry.asset);
                }
            }
            _entries = new List<AssetEntry>();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The first asset named path of type T in the stand-in bundle files under Application.dataPath/Resources, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(Application.dataPath, "Resources");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                var entry = AssetEntry.Find(AssetEntry.Parse(File.ReadAllText(file)), path, typeof(T));
                if (entry != null)
                {
                    return (T)entry.Create();
                }
            }
            return null;
        }
    }
}
