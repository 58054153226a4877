// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): listeners run in order, one that throws is logged.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }

        protected void Raise(Action<Delegate> call)
        {
            foreach (var d in listeners.ToArray())
            {
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // A copy with the same listeners (Instantiate); a listener on an object inside the copied
        // tree calls the same method on that object's copy, as Unity's persistent calls do.
        internal UnityEventBase Copy(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            foreach (var d in listeners)
            {
                var target = d.Target as Object;
                var mapped = target != null ? remap(target) : null;
                // Listeners added with AddListener are copied as well, whereas Unity's Instantiate
                // copies only the persistent calls set up in the inspector, so a Unity clone
                // starts without the runtime listeners.
                copy.listeners.Add(mapped != null && !ReferenceEquals(mapped, target) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Raise(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2));
    }
}
