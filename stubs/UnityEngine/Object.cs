// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour and MonoBehaviour: not the engine; only what this game calls.
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable CS0660, CS0661
namespace UnityEngine
{
    public class Object
    {
        internal bool dead;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) => a is null ? !b : b is null ? !a : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.dead;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
            => Engine.Instantiate(original, position, rotation, parent);

        /// <summary>
        /// Destroy makes the object compare equal to null at once, while Unity keeps it non-null
        /// until the deferred destruction at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target) => Engine.Root(target).keep = true;

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in Engine.all)
                if (g.activeInHierarchy)
                    foreach (var c in g.comps)
                        if (c is T t && !c.dead) r.Add(t);
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool act = true, asset, keep;
        public int layer;
        public string tag = "Untagged";

        internal GameObject() => Engine.Register(this);

        public GameObject(string name, params Type[] components) : this()
        {
            this.name = name;
            Add(typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public bool activeSelf => act;
        public bool activeInHierarchy => act && !asset && !dead && (tr.up is null || tr.up.go.activeInHierarchy);

        public void SetActive(bool value) => Engine.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!comps.Exists(r.type.IsInstanceOfType)) AddComponent(r.type);
            var c = Add(type);
            if (c is MonoBehaviour b && Engine.built == null && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (c is Transform n)
            {
                if (tr is Transform o)
                {
                    n.localPosition = o.localPosition;
                    n.localRotation = o.localRotation;
                    n.localScale = o.localScale;
                    n.up = o.up;
                    n.children = o.children;
                    foreach (var ch in n.children) ch.up = n;
                    if (o.up is not null) o.up.children[o.up.children.IndexOf(o)] = n;
                    comps[comps.IndexOf(o)] = n;
                }
                else comps.Insert(0, n);
                tr = n;
            }
            else comps.Add(c);
            if (c is MonoBehaviour mb) Engine.mbs.Add(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps)
                if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var r = GetComponent<T>();
            for (int i = 0; r == null && i < tr.children.Count; i++) r = tr.children[i].go.GetComponentInChildren<T>();
            return r;
        }

        public T GetComponentInParent<T>()
        {
            var r = GetComponent<T>();
            return r != null || tr.up is null ? r : tr.up.go.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName) => Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => Engine.Send(this, methodName, value, true, options);

        /// <summary>
        /// A tag that no object uses gives null here, unlike Unity, which throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.all.Find(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public string tag => go.tag;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled is a plain field write, so OnEnable and OnDisable are not called, unlike
        /// Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, on, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }
}
