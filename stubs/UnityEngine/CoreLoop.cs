// Stand-in for Unity's player loop (one frame at a time), Time, the main-thread SynchronizationContext and the screen's text output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    // The renderer stand-in: every line the screen would show, in words.
    public static class ScreenText
    {
        public static Action<string> Output = Console.WriteLine;
        public static readonly List<string> Lines = new List<string>();

        public static void Show(string line)
        {
            lock (Lines) Lines.Add(line);
            Output?.Invoke(line);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    // Continuations posted here (await on the frame thread) run at the next pump, once a frame.
    internal sealed class FrameSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        internal int threadId;

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == threadId) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } finally { done.Set(); } }, null);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        // Runs what was queued before the pump began; what those post runs next frame.
        internal void Pump()
        {
            int count = queue.Count;
            for (int i = 0; i < count && queue.TryDequeue(out var item); i++)
            {
                try { item.callback(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear()
        {
            while (queue.TryDequeue(out _)) { }
        }
    }

    public static class PlayerLoop
    {
        private static readonly FrameSynchronizationContext context = new FrameSynchronizationContext();

        // Raised at the start of each frame with its deltaTime (media stand-ins advance their clocks here).
        public static event Action<float> frameStarted;

        // Runs one frame: input and scene loads, Start, Update, Invoke, coroutines, async continuations,
        // animations, LateUpdate, WaitForEndOfFrame, then the pending Destroys.
        public static void RunFrame(float deltaTime)
        {
            InstallContext();
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            var handlers = frameStarted;
            if (handlers != null)
                foreach (Action<float> h in handlers.GetInvocationList())
                {
                    try { h(deltaTime); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            SceneManagement.SceneManager.ProcessQueue();
            foreach (var c in Life.components.ToArray())
                if (!c.started && Life.IsLive(c))
                {
                    c.started = true;
                    Messages.Send(c, "Start");
                }
            SendToLive("Update");
            Invokes.RunDue();
            Coroutines.ResumeAfterUpdate();
            context.Pump();
            Animation.AdvanceAll(Time.deltaTime);
            SendToLive("LateUpdate");
            Coroutines.ResumeEndOfFrame();
            Life.ProcessPendingDestroys();
        }

        private static void SendToLive(string message)
        {
            foreach (var c in Life.components.ToArray())
                if (c.started && Life.IsLive(c) && Messages.Has(c, message))
                    Messages.Send(c, message);
        }

        // Installs the frame thread's SynchronizationContext (RunFrame does it too).
        public static void InstallContext()
        {
            if (SynchronizationContext.Current == context) return;
            context.threadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        // The player's end: OnApplicationQuit on every active script, then every scene object is destroyed
        // (OnDisable, OnDestroy).
        public static void Quit()
        {
            foreach (var c in Life.components.ToArray())
                if (!c.destroyed && c.awoken && c.owner.activeInHierarchy) Messages.Send(c, "OnApplicationQuit");
            Life.ResetAll();
        }

        // For tests: destroys every scene object (DontDestroyOnLoad ones too) and clears scenes, time,
        // input, invokes, coroutines, pending continuations, sceneLoaded handlers and the screen lines.
        // Assets stay (ScriptableObjects, prefabs made with GameObject.CreatePrefab), and so do the
        // registered scene builders and the frameStarted handlers.
        public static void Reset()
        {
            Life.ResetAll();
            Coroutines.Clear();
            Invokes.Clear();
            SceneManagement.SceneManager.ResetState();
            Time.Reset();
            Input.Reset();
            context.Clear();
            lock (ScreenText.Lines) ScreenText.Lines.Clear();
        }
    }
}
