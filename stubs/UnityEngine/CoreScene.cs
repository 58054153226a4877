// Stand-in for Unity's scene management: scenes are built by registered builders instead of scene files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal string name;
        internal int handle;
    }

    // The scene whose builder is running and the components created meanwhile (woken after it returns).
    internal sealed class BuildContext
    {
        internal SceneData scene;
        internal readonly List<Component> created = new List<Component>();
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public int handle => data?.handle ?? 0;

        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private sealed class Request
        {
            internal string name;
            internal LoadSceneMode mode;
            internal bool unload;
            internal AsyncOperation op;
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Request> queue = new List<Request>();
        private static readonly List<SceneData> loadedScenes = new List<SceneData>();
        private static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", handle = -1 };
        private static int handles;
        private static SceneData active = NewInitialScene();
        internal static BuildContext building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Stand-in only: the code that builds a scene, run when the scene is loaded.
        public static void RegisterBuilder(string sceneName, Action builder) => builders[sceneName] = builder;

        public static Scene GetActiveScene() => new Scene(active);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Enqueue(sceneName, mode, false);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Enqueue(sceneName, mode, false);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Enqueue(sceneName, LoadSceneMode.Additive, true);

        private static AsyncOperation Enqueue(string sceneName, LoadSceneMode mode, bool unload)
        {
            var op = new AsyncOperation();
            queue.Add(new Request { name = sceneName, mode = mode, unload = unload, op = op });
            return op;
        }

        private static SceneData NewInitialScene()
        {
            var s = new SceneData { name = "", handle = ++handles };
            loadedScenes.Add(s);
            return s;
        }

        internal static SceneData SceneForNewObject() => building?.scene ?? active;

        internal static void MoveToDontDestroy(GameObject root) => root.sceneData = dontDestroyScene;

        // At the start of a frame: carries out the loads and unloads asked for before it, in order.
        // An async load whose allowSceneActivation is false holds (and holds those behind it).
        internal static void ProcessQueue()
        {
            foreach (var r in queue.ToList())
            {
                if (!r.unload && !r.op.allowSceneActivation)
                {
                    return;
                }
                queue.Remove(r);
                if (r.unload) Unload(r);
                else Load(r);
            }
        }

        private static void Load(Request r)
        {
            if (!builders.TryGetValue(r.name, out var builder))
                Debug.LogError("Scene '" + r.name + "' couldn't be loaded: no builder is registered for it.");
            // A scene with no registered builder is still loaded here, empty, and on Single it
            // replaces the loaded scenes; Unity logs the error and loads nothing.
            var scene = new SceneData { name = r.name, handle = ++handles };
            if (r.mode == LoadSceneMode.Single)
            {
                Life.DestroyRoots(g => !g.isPrefab && g.sceneData != dontDestroyScene);
                loadedScenes.Clear();
                active = scene;
                ScreenText.Show("[Scene] " + r.name);
            }
            else ScreenText.Show("[Scene+] " + r.name);
            loadedScenes.Add(scene);

            var context = new BuildContext { scene = scene };
            building = context;
            try
            {
                builder?.Invoke();
                int count = context.created.Count;
                for (int i = 0; i < count; i++)
                {
                    var c = context.created[i];
                    if (c.destroyed) continue;
                    Serialization.ApplyDefaults(c);
                    Serialization.ApplyPlaceholders(c);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = null;
            }
            Life.WakeAll(context.created);

            var handlers = sceneLoaded;
            if (handlers != null)
                foreach (Action<Scene, LoadSceneMode> h in handlers.GetInvocationList())
                {
                    try { h(new Scene(scene), r.mode); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            r.op.Complete();
        }

        private static void Unload(Request r)
        {
            var scene = loadedScenes.LastOrDefault(s => s.name == r.name);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid: " + r.name);
                r.op.Complete();
                return;
            }
            Life.DestroyRoots(g => !g.isPrefab && g.sceneData == scene);
            loadedScenes.Remove(scene);
            // Unloading the only loaded scene works in this stub and leaves a new empty active
            // scene; Unity does not support unloading the last loaded scene.
            if (active == scene) active = loadedScenes.FirstOrDefault() ?? NewInitialScene();
            ScreenText.Show("[Scene-] " + r.name);
            r.op.Complete();
        }

        internal static void ResetState()
        {
            queue.Clear();
            loadedScenes.Clear();
            building = null;
            sceneLoaded = null;
            active = NewInitialScene();
        }
    }
}
