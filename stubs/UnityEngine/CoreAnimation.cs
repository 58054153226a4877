// Stand-in for Unity's legacy Animation component: clips are blank (a length and events), playing advances time and fires the events on the object's scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        // Stand-in only: a blank clip of the given length.
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; set; }

        public AnimationEvent[] events
        {
            get => eventList.OrderBy(e => e.time).ToArray();
            set { eventList.Clear(); if (value != null) eventList.AddRange(value); }
        }

        public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
    }

    public sealed class AnimationState
    {
        internal bool playing;
        internal bool fresh;
        internal int playFrame;
        internal int generation;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip.length;
    }

    public sealed class Animation : Behaviour
    {
        private readonly List<AnimationState> states = new List<AnimationState>();

        // The default clip, played by Play(): the first one added unless set.
        public AnimationClip clip { get; set; }

        // Plays the default clip whenever the component is enabled. Unity's inspector default is true;
        // here it is false, so that clips only start when a script or a builder says so.
        public bool playAutomatically { get; set; }

        // An unknown name gets a blank clip of length 0 (clips are art that the stand-in has not got).
        public AnimationState this[string name] => GetState(name) ?? AddState(new AnimationClip(name, 0f), name);

        public void AddClip(AnimationClip clip, string newName)
        {
            var old = GetState(newName);
            if (old != null) states.Remove(old);
            AddState(clip, newName);
        }

        private AnimationState GetState(string name) => states.FirstOrDefault(s => s.name == name);

        private AnimationState AddState(AnimationClip c, string name)
        {
            var s = new AnimationState(name, c);
            states.Add(s);
            if (clip == null) clip = c;
            return s;
        }

        public bool isPlaying => states.Any(s => s.playing);

        public bool Play()
        {
            if (clip == null) return false;
            var s = states.FirstOrDefault(x => x.clip == clip) ?? AddState(clip, clip.name);
            return Play(s.name);
        }

        // Stops the other clips; a clip already playing goes on from where it is.
        public bool Play(string animation)
        {
            // An unknown name gets a blank state of length 0, and the call returns true; Unity
            // returns false for a name it has no state for.
            var state = this[animation];
            foreach (var s in states)
                if (s != state) { s.playing = false; s.time = 0f; }
            if (!state.playing)
            {
                if (state.speed < 0f && state.time <= 0f) state.time = state.length;
                state.playing = true;
                state.fresh = true;
                state.playFrame = Time.frameCount;
                state.generation++;
            }
            return true;
        }

        public void Stop()
        {
            foreach (var s in states) { s.playing = false; s.time = 0f; }
        }

        // A clone gets its own states for the same clips, stopped.
        internal override void AfterClone(Component source)
        {
            states.Clear();
            foreach (var s in ((Animation)source).states)
                states.Add(new AnimationState(s.name, s.clip) { speed = s.speed });
        }

        private void OnEnable()
        {
            if (playAutomatically) Play();
        }

        // Called once a frame after Update and the coroutines: a clip starts advancing the frame after Play.
        internal static void AdvanceAll(float deltaTime)
        {
            foreach (var c in Life.components.ToArray())
                if (c is Animation a && Life.IsLive(a)) a.Advance(deltaTime);
        }

        private void Advance(float dt)
        {
            foreach (var s in states.ToArray())
            {
                if (!s.playing || s.playFrame >= Time.frameCount || destroyed) continue;
                float from = s.time, to = from + dt * s.speed;
                bool ended = false;
                // Every clip stops at its end, since there is no wrap mode here; in Unity a clip
                // set to loop keeps playing.
                if (s.speed >= 0f && to >= s.length) { to = s.length; ended = true; }
                if (s.speed < 0f && to <= 0f) { to = 0f; ended = true; }
                bool inclusive = s.fresh;
                int generation = s.generation;
                s.fresh = false;
                s.time = to;
                var due = s.clip.events.Where(e => s.speed >= 0f
                    ? (inclusive ? e.time >= from : e.time > from) && e.time <= to
                    : (inclusive ? e.time <= from : e.time < from) && e.time >= to);
                if (s.speed < 0f) due = due.Reverse();
                foreach (var e in due.ToList())
                {
                    if (destroyed) return;
                    Fire(e);
                }
                if (ended && s.generation == generation && s.playing)
                {
                    s.playing = false;
                    s.time = 0f;
                }
            }
        }

        // Calls functionName on every script of this object that declares it (no argument, or one of the event's).
        private void Fire(AnimationEvent e)
        {
            foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                var m = FindHandler(mb.GetType(), e.functionName);
                if (m == null) continue;
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var t = ps[0].ParameterType;
                    args = new[]
                    {
                        t == typeof(string) ? e.stringParameter
                        : t == typeof(int) ? e.intParameter
                        : t == typeof(float) ? e.floatParameter
                        : t == typeof(AnimationEvent) ? e
                        : t.IsEnum ? Enum.ToObject(t, e.intParameter)
                        : e.objectReferenceParameter,
                    };
                }
                Messages.Call(mb, m, args);
            }
        }

        private static MethodInfo FindHandler(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) return m;
            return null;
        }
    }
}
