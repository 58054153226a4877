// Stand-in for Unity's Resources and TextAsset: assets come from a registry the player fills.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.Ordinal);

        // The names of the mixer's exposed parameters that the game sets.
        public static readonly string[] MixerParameters = { "Master", "BGM", "HIT", "SE", "Voice" };

        private static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static void Register(string path, Object asset) => assets[Key(path)] = asset;
        public static bool Unregister(string path) => assets.Remove(Key(path));
        public static void Clear() => assets.Clear();

        public static Object Load(string path)
        {
            var key = Key(path);
            if (assets.TryGetValue(key, out var asset) && asset != null) return asset;
            if (key == "Mixer")
            {
                var mixer = new AudioMixer(MixerParameters) { name = "Mixer" };
                assets[key] = mixer;
                return mixer;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = Load(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;
        private readonly string content;

        public TextAsset() : this("") { }
        public TextAsset(string text)
        {
            content = text ?? "";
            data = Encoding.UTF8.GetBytes(content);
        }

        public string text => content;
        public byte[] bytes => data;
        public override string ToString() => content;
    }
}
