// Stand-in for Unity's Resources and TextAsset: assets come from a registry the player fills.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.Ordinal);

        private static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static void Register(string path, Object asset) => assets[Key(path)] = asset;

        public static Object Load(string path)
        {
            var key = Key(path);
            if (assets.TryGetValue(key, out var asset) && asset != null) return asset;
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        public string text => content;
        public override string ToString() => content;
    }
}
