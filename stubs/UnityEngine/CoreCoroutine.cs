// Stand-in for Unity's coroutines, yield instructions, AsyncOperation and MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        private bool done;

        public virtual bool isDone => done;
        /// <summary>
        /// Only stored here: the base isDone reads done alone and ignores this flag. In Unity, a
        /// scene load with this false stays not done at progress 0.9 until it is set true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        // Marks the operation done.
        protected internal void Complete()
        {
            if (done) return;
            done = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Async, Routine }

        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Wait wait;
        internal int yieldFrame;
        internal long yieldSerial;
        internal float wakeTime;
        internal AsyncOperation operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            stack.Push(root);
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static long serial;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            running.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine until its next yield that has to wait.
        private static void Step(Coroutine co)
        {
            co.wait = Coroutine.Wait.None;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return; // stopped from inside its own step
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                co.yieldFrame = Time.frameCount;
                co.yieldSerial = ++serial;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done) continue;
                        co.wait = Coroutine.Wait.Routine;
                        other.waiters.Add(co);
                        return;
                    case WaitForSeconds ws:
                        co.wait = Coroutine.Wait.Seconds;
                        co.wakeTime = Time.time + ws.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case AsyncOperation op:
                        co.wait = Coroutine.Wait.Async;
                        co.operation = op;
                        return;
                    default:
                        co.wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            running.Remove(co);
            var waiters = co.waiters.ToList();
            co.waiters.Clear();
            foreach (var w in waiters)
                if (!w.done) Step(w);
        }

        // After Update: resumes what waits for the next frame, for time, or for an operation.
        internal static void ResumeAfterUpdate()
        {
            int frame = Time.frameCount;
            foreach (var co in running.ToList())
            {
                if (co.done || co.yieldFrame >= frame) continue;
                bool ready = co.wait switch
                {
                    Coroutine.Wait.NextFrame => true,
                    Coroutine.Wait.Seconds => Time.time >= co.wakeTime,
                    Coroutine.Wait.Async => co.operation.isDone,
                    _ => false,
                };
                if (ready) Step(co);
            }
        }

        internal static void ResumeEndOfFrame()
        {
            long start = serial;
            foreach (var co in running.Where(c => c.wait == Coroutine.Wait.EndOfFrame).ToList())
                if (!co.done && co.wait == Coroutine.Wait.EndOfFrame && co.yieldSerial <= start) Step(co);
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.Where(c => c.owner == (object)owner).ToList()) Finish(co);
        }

        internal static void Clear() => running.Clear();
    }

    internal static class Invokes
    {
        private sealed class Pending
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time;
            internal int frame;
        }

        private static readonly List<Pending> pending = new List<Pending>();

        internal static void Add(MonoBehaviour owner, string method, float delay) =>
            pending.Add(new Pending { owner = owner, method = method, time = Time.time + delay, frame = Time.frameCount });

        internal static void Cancel(MonoBehaviour owner) => pending.RemoveAll(p => p.owner == (object)owner);

        internal static void RunDue()
        {
            foreach (var p in pending.Where(p => p.time <= Time.time && p.frame < Time.frameCount).OrderBy(p => p.time).ToList())
            {
                if (!pending.Remove(p) || p.owner.destroyed) continue;
                var m = Messages.Find(p.owner.GetType(), p.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
                    continue;
                }
                Messages.Call(p.owner, m, null);
            }
        }

        internal static void Clear() => pending.Clear();
    }
}
