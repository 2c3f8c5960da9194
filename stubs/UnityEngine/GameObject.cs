// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: activation, messages found by name, Start and Update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        bool _active = true;
        /// <summary>Set while the host builds prefabs: such objects are assets and never get messages.</summary>
        public static bool BuildingAssets;
        public bool isAsset { get; private set; } = BuildingAssets;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform))) AddComponent(type);
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Serializer.Init(c);
            Attach(c);
            if (activeInHierarchy && !isAsset) c.Awaken();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            (includeInactive || activeInHierarchy ? GetComponents<T>() : Array.Empty<T>())
            .Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        /// <summary>
        /// Inactive objects are searched too, whereas Unity's GetComponentInParent without
        /// includeInactive looks only on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found && found is not null) return found;
            return default;
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            var before = activeInHierarchy;
            _active = value;
            if (isAsset || before == activeInHierarchy) return;
            if (value) Wake(); else Sleep();
        }

        /// <summary>Runs Awake once, then OnEnable, down the hierarchy of active objects.</summary>
        internal void Wake()
        {
            if (!activeInHierarchy || isAsset) return;
            foreach (var c in components.ToArray())
                if (c is Behaviour b && !b.destroyed) { if (!b.awake) b.Awaken(); else if (b.enabled) b.Enable(); }
            foreach (var child in transform.children.ToArray()) child.gameObject.Wake();
        }

        void Sleep()
        {
            foreach (var c in components.ToArray()) if (c is Behaviour b && b.enabled && b.awake) b.Disable();
            foreach (var child in transform.children.ToArray()) if (child.gameObject._active) child.gameObject.Sleep();
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { _active = source._active, tag = source.tag, isAsset = false };
            map[source] = copy;
            copy.components.Clear();
            foreach (var c in source.components.Where(c => !c.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType());
                if (c is Transform t)
                {
                    var ct = (Transform)clone;
                    ct.localPosition = t.localPosition; ct.localScale = t.localScale;
                    if (t is RectTransform rt) ((RectTransform)ct).sizeDelta = rt.sizeDelta;
                    copy.transform = ct;
                }
                if (c is Behaviour b) ((Behaviour)clone).enabledField = b.enabledField;
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Sleep();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) c.DestroyNow();
            transform.SetParent(null, false);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal virtual void Awaken() { }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Behaviour { awake: true, enabled: true } b && gameObject.activeInHierarchy) b.Disable();
            // OnDestroy is sent even to a component whose Awake never ran, whereas Unity sends it
            // only to objects that have been active.
            Message("OnDestroy");
            base.DestroyNow();
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        /// <summary>Calls a message method by name, private ones in base classes too; faults are logged as Unity does.</summary>
        public void SendMessage(string method, object arg = null)
        {
            // A message that no component handles is dropped silently, whereas Unity's SendMessage
            // logs an error by default when there is no receiver.
            foreach (var c in gameObject.components.ToArray()) if (!c.destroyed) c.Message(method, arg);
        }

        internal void Message(string method, object arg = null)
        {
            var m = Find(GetType(), method);
            if (m == null) return;
            try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            MethodInfo m = null;
            for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true, awake, started, onEnabled;
        static readonly List<Behaviour> live = new(), toStart = new();

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (!awake || !gameObject.activeInHierarchy) return;
                if (value) Enable(); else Disable();
            }
        }

        public bool isActiveAndEnabled => enabledField && awake && !destroyed && gameObject.activeInHierarchy;

        internal override void Awaken()
        {
            awake = true;
            live.Add(this);
            Message("Awake");
            if (enabledField && !destroyed && gameObject.activeInHierarchy) Enable();
        }

        internal void Enable()
        {
            if (onEnabled) return;
            onEnabled = true;
            if (!started && !toStart.Contains(this)) toStart.Add(this);
            Message("OnEnable");
        }

        internal void Disable()
        {
            if (!onEnabled) return;
            onEnabled = false;
            Message("OnDisable");
        }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            live.Remove(this);
        }

        internal static void RunStarts()
        {
            foreach (var b in toStart.ToArray())
            {
                if (!b.isActiveAndEnabled) continue;
                toStart.Remove(b);
                b.started = true;
                b.Message("Start");
            }
        }

        internal static void RunUpdates()
        {
            foreach (var b in live.ToArray())
                if (b.started && b.isActiveAndEnabled) b.Message("Update");
        }
    }

    public class MonoBehaviour : Behaviour { }
}
