// Stand-in for Unity's object lifetime: live object registry, Awake/OnEnable/OnDisable/OnDestroy, Destroy at end of frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Life
    {
        // Every GameObject and every component (transforms aside), in creation order.
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        private static readonly List<WeakReference<ScriptableObject>> assets = new List<WeakReference<ScriptableObject>>();
        private static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();

        internal static void RegisterGameObject(GameObject go) => gameObjects.Add(go);

        internal static void RegisterAsset(ScriptableObject so) => assets.Add(new WeakReference<ScriptableObject>(so));

        // A component made by AddComponent: serialized defaults now; outside a scene builder
        // also placeholders and Awake/OnEnable now, inside one after the builder returns.
        // On a prefab made outside a builder, placeholders wait for its first Instantiate.
        internal static void OnComponentAdded(Component c)
        {
            components.Add(c);
            Serialization.ApplyDefaults(c);
            var build = SceneManagement.SceneManager.building;
            if (build != null)
            {
                c.deferWake = true;
                build.created.Add(c);
                return;
            }
            if (!c.owner.isPrefab) Serialization.ApplyPlaceholders(c);
            TryWake(c);
        }

        // A component made by Instantiate: woken by the cloner once the whole clone exists.
        internal static void RegisterClone(Component c)
        {
            c.deferWake = true;
            components.Add(c);
            SceneManagement.SceneManager.building?.created.Add(c);
        }

        internal static void WakeAll(List<Component> list)
        {
            foreach (var c in list) c.deferWake = false;
            for (int i = 0; i < list.Count; i++) TryWake(list[i]);
        }

        internal static bool IsLive(Component c) =>
            c.awoken && !c.destroyed && c.owner.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        internal static void TryWake(Component c)
        {
            if (c.awoken || c.destroyed || c.deferWake || !c.owner.activeInHierarchy) return;
            c.awoken = true;
            Messages.Send(c, "Awake");
            TryEnable(c);
        }

        internal static void TryEnable(Component c)
        {
            if (!c.awoken || c.enableSent || c.destroyed || !c.owner.activeInHierarchy) return;
            if (c is Behaviour b && !b.enabled) return;
            c.enableSent = true;
            Messages.Send(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c.enableSent) return;
            c.enableSent = false;
            Messages.Send(c, "OnDisable");
        }

        private static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Subtree(child.gameObject))
                    yield return g;
        }

        // The object became active in the hierarchy: wake or enable what it and its active children hold.
        internal static void OnActivated(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.awoken) TryWake(c);
                else TryEnable(c);
            }
            foreach (var child in go.transform.children.ToArray())
                OnActivated(child.gameObject);
        }

        // The object leaves the active hierarchy: OnDisable, and its coroutines stop.
        internal static void OnDeactivating(GameObject go)
        {
            foreach (var g in Subtree(go).ToList())
                foreach (var c in g.components.ToArray())
                {
                    Disable(c);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
        }

        internal static void OnParentChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) OnActivated(go);
            else if (wasActive && !now) OnDeactivating(go);
        }

        internal static int RootIndex(GameObject go) =>
            gameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneData == go.sceneData).ToList().IndexOf(go);

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.time + delay));

        internal static void ProcessPendingDestroys()
        {
            var due = pendingDestroy.Where(p => p.time <= Time.time).ToList();
            pendingDestroy.RemoveAll(p => p.time <= Time.time);
            foreach (var p in due) DestroyNow(p.obj);
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Disable(c);
                    if (c.awoken) Messages.Send(c, "OnDestroy");
                    Kill(c);
                    c.owner.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    if (obj is ScriptableObject) { Messages.Send(obj, "OnDisable"); Messages.Send(obj, "OnDestroy"); }
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = Subtree(go).ToList();
            foreach (var g in all)
                foreach (var c in g.components.ToArray()) Disable(c);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c.awoken && !c.destroyed) Messages.Send(c, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var c in g.components) Kill(c);
                g.destroyed = true;
            }
            go.transform.parent?.children.Remove(go.transform);
        }

        private static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb);
            }
        }

        // Destroys the given root objects at once (scene loads, Reset).
        internal static void DestroyRoots(Func<GameObject, bool> which)
        {
            foreach (var go in gameObjects.Where(g => !g.destroyed && g.transform.parent == null && which(g)).ToList())
                DestroyNow(go);
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // ---- find ----

        internal static IEnumerable<Object> FindLive(Type type)
        {
            if (type == typeof(GameObject))
                return gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();
            var found = new List<Object>();
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.owner.activeInHierarchy) found.Add(c);
            foreach (var w in assets)
                if (w.TryGetTarget(out var so) && !so.destroyed && type.IsInstanceOfType(so)) found.Add(so);
            return found;
        }

        // Destroys every scene object, DontDestroyOnLoad ones too; assets (ScriptableObjects, prefabs) stay.
        internal static void ResetAll()
        {
            DestroyRoots(g => !g.isPrefab);
            pendingDestroy.Clear();
        }
    }
}
