// Stand-in for Unity's AudioMixer (UnityEngine.Audio): exposed parameters kept as numbers.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioMixer(IEnumerable<string> exposedParameters, float initialValue = 0f)
        {
            foreach (var p in exposedParameters) parameters[p] = initialValue;
        }

        // False, and nothing stored, for a name that is not exposed (as Unity does).
        public bool SetFloat(string name, float value)
        {
            if (name == null || !parameters.ContainsKey(name)) return false;
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && parameters.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }
    }
}
