// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly RectTransform rectTransform;
        private bool selfActive = true;
        // The scene a root object lives in (children follow their root).
        internal SceneManagement.SceneData sceneData;
        // A prefab is an asset: never woken, never updated, kept across scene loads.
        internal bool prefabRoot;

        public GameObject(string name)
        {
            this.name = name;
            sceneData = SceneManagement.SceneManager.SceneForNewObject();
            // Every object here gets a RectTransform, whereas in Unity new GameObject(name) gets a
            // plain Transform.
            rectTransform = new RectTransform();
            Attach(rectTransform);
            Life.RegisterGameObject(this);
        }

        // Stand-in only: a prefab asset that builders fill and scripts Instantiate.
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.prefabRoot = true;
            return go;
        }

        public bool isPrefab => transform.root.gameObject.prefabRoot;

        public Transform transform => rectTransform;
        public GameObject gameObject => this;

        public bool activeSelf => selfActive;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = rectTransform; t != null; t = t.parent)
                {
                    var go = t.gameObject;
                    if (!go.selfActive || go.prefabRoot || go.destroyed) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || selfActive == value) return;
            if (value)
            {
                selfActive = true;
                if (activeInHierarchy) Life.OnActivated(this);
            }
            else
            {
                bool was = activeInHierarchy;
                selfActive = false;
                if (was) Life.OnDeactivating(this);
            }
        }

        internal void SetActiveSilently(bool value) => selfActive = value;

        private bool ActiveChain()
        {
            for (Transform t = rectTransform; t != null; t = t.parent)
                if (!t.gameObject.selfActive) return false;
            return true;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return rectTransform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Life.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        // Inactive objects are skipped unless asked for; inside a prefab the objects' own flags count.
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.ActiveChain()) return;
            foreach (var c in go.components)
                if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        // Lifecycle state kept by the frame loop.
        internal bool awoken, enableSent, started, deferWake, placeheld;

        // An engine component whose copied fields need more than a field copy finishes its clone here.
        internal virtual void AfterClone(Component source) { }

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner != null ? owner.name : base.name;
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (destroyed) return;
                if (value) Life.TryEnable(this);
                else Life.Disable(this);
            }
        }

        internal void SetEnabledSilently(bool value) => isEnabled = value;

        public bool isActiveAndEnabled => !destroyed && isEnabled && owner != null && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }
}
