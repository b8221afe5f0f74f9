// Stand-in for Unity's player loop (the host API, messages, Instantiate/Destroy, scenes, coroutines): not the engine; only what this game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> mbs = new List<MonoBehaviour>();
        internal static List<GameObject> built;
        static readonly List<Coroutine> cos = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static AsyncOperation loadOp;
        static int loadIndex, frame;
        static double acc;

        static partial void ResetInput();
        static partial void ResetPhysics();
        static partial void PhysicsStep();
        static partial void EndInputFrame();
        static partial void ResetTweens();
        static partial void UpdateTweens();
        static partial void ResetAds();
        static partial void UpdateAds();

        public static void Reset()
        {
            ResetTweens();
            ResetAds();
            all.ForEach(Mark);
            all.Clear();
            mbs.Clear();
            cos.Clear();
            doomed.Clear();
            scenes.Clear();
            loadOp = null;
            built = null;
            ResetInput();
            ResetPhysics();
            PlayerPrefs.prefs.Clear();
            Time.t = Time.ut = Time.ft = acc = frame = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Debug.unityLogger.logEnabled = true;
            var game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game");
            if (game == null) return;
            var types = game.GetTypes().Where(t => !t.IsDefined(typeof(CompilerGeneratedAttribute)) && !t.ContainsGenericParameters).ToList();
            foreach (var t in types)
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            foreach (var t in types.Where(t => t.TypeInitializer != null))
            {
                // TypeInitializer.Invoke does not run a finished .cctor again on .NET 10: call it from IL.
                var dm = new DynamicMethod("reload", null, Type.EmptyTypes, t.Module, true);
                var il = dm.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                dm.Invoke(null, null);
            }
        }

        public static void Frame()
        {
            frame++;
            // Each frame advances exactly 1/60 second of unscaled time, whatever the real elapsed
            // time, whereas Unity measures the actual frame duration; Application.targetFrameRate
            // has no effect here.
            double d = 1.0 / 60;
            Time.unscaledDeltaTime = (float)d;
            Time.deltaTime = (float)(d * Time.timeScale);
            Time.ut += d;
            Time.t += d * Time.timeScale;
            acc += d * Time.timeScale;
            foreach (var b in mbs.ToArray())
                if (!b.started && b.awoken && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            for (; acc >= 0.02 - 1e-9; acc -= 0.02)
            {
                Time.ft += 0.02;
                Pass("FixedUpdate");
                PhysicsStep();
            }
            // Only FixedUpdate and Update are sent each frame; LateUpdate is never called here,
            // unlike Unity.
            Pass("Update");
            foreach (var c in cos.ToArray())
                if (!c.done && c.frame < frame && (c.wait is WaitForSeconds ? Time.t + 1e-6 >= c.until : !(c.wait is Coroutine w) || w.done)) Step(c);
            cos.RemoveAll(c => c.done);
            UpdateTweens();
            UpdateAds();
            for (int i = 0; i < doomed.Count; i++)
            {
                if (doomed[i] is GameObject g)
                {
                    foreach (var x in Tree(g)) x.comps.ToList().ForEach(Bye);
                    g.tr.up?.children.Remove(g.tr);
                }
                else
                {
                    var c = (Component)doomed[i];
                    Bye(c);
                    c.go.comps.Remove(c);
                }
            }
            doomed.Clear();
            Sweep();
            // A requested load runs in one step at the end of the same frame, so the
            // AsyncOperation is done after a single Frame, while Unity's asynchronous loads
            // usually span several frames.
            if (loadOp != null)
            {
                var op = loadOp;
                loadOp = null;
                LoadScene(loadIndex);
                op.isDone = true;
                op.progress = 1;
            }
            EndInputFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Frame();
        }

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        public static void LoadScene(int index)
        {
            var gone = all.Where(g => !g.dead && !g.asset && !Root(g).keep).ToList();
            gone.ForEach(Mark);
            Halt();
            foreach (var g in gone) g.comps.ToList().ForEach(Bye);
            Sweep();
            var l = built = new List<GameObject>();
            scenes[index]();
            built = null;
            var set = new HashSet<GameObject>(l);
            foreach (var g in l)
                if (g.tr.up is null || !set.Contains(g.tr.up.go)) Activate(g);
        }

        public static GameObject MakePrefab(GameObject root)
        {
            foreach (var x in Tree(root)) x.asset = true;
            return root;
        }

        internal static AsyncOperation RequestLoad(int index)
        {
            loadIndex = index;
            return loadOp = new AsyncOperation();
        }

        internal static void Register(GameObject g)
        {
            all.Add(g);
            built?.Add(g);
        }

        internal static GameObject Root(Object o)
        {
            var t = (o as GameObject ?? ((Component)o).go).tr;
            while (t.up is not null) t = t.up;
            return t.go;
        }

        static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (var c in g.tr.children.ToArray())
                foreach (var x in Tree(c.go)) yield return x;
        }

        static bool Live(MonoBehaviour b) => !b.dead && b.enabled && b.go.activeInHierarchy;

        static void Pass(string message)
        {
            foreach (var b in mbs.Where(b => b.started && Live(b)).ToArray())
                if (Live(b)) Call(b, message);
        }

        static void Mark(GameObject g)
        {
            g.dead = true;
            foreach (var c in g.comps) c.dead = true;
        }

        static void Bye(Component c)
        {
            // Destroying a behaviour here calls only OnDestroy, and only if Awake ran; Unity also
            // calls OnDisable first on an enabled behaviour.
            if (c is MonoBehaviour b && b.awoken)
            {
                b.awoken = false;
                Call(b, "OnDestroy");
            }
        }

        static void Sweep()
        {
            all.RemoveAll(g => g.dead);
            mbs.RemoveAll(b => b.dead);
        }

        static void Halt()
        {
            foreach (var c in cos)
                if (c.owner.dead || !c.owner.go.activeInHierarchy) c.done = true;
        }

        internal static void Destroy(Object o)
        {
            if (!o) return;
            doomed.Add(o);
            if (o is GameObject g) foreach (var x in Tree(g)) Mark(x);
            else o.dead = true;
            Halt();
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.act == value) return;
            bool was = g.activeInHierarchy;
            g.act = value;
            if (value && built == null) Activate(g);
            if (!value && was)
            {
                // Deactivation only clears the enabled-state flag without calling OnDisable,
                // unlike Unity, which calls it on each active, enabled behaviour under the object;
                // OnEnable still runs again when the object is reactivated.
                foreach (var x in Tree(g))
                    foreach (var c in x.comps)
                        if (c is MonoBehaviour b) b.on = false;
                Halt();
            }
        }

        static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour b && !b.dead && g.activeInHierarchy) Wake(b);
            foreach (var t in g.tr.children.ToArray()) Activate(t.go);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (!b.on && Live(b))
            {
                b.on = true;
                Call(b, "OnEnable");
            }
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; m == null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        static void Call(Component c, string message)
        {
            var m = Find(c.GetType(), message, 0);
            if (m != null) Invoke(c, m, null);
        }

        static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a message goes straight to the console, so
                // Debug.unityLogger.logEnabled does not silence it, unlike Unity, which reports it
                // through its own logger; the rest of the frame carries on.
                Console.WriteLine(e.InnerException);
            }
        }

        internal static void Send(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options)
        {
            bool any = false;
            if (g.activeInHierarchy)
                foreach (var c in g.comps.ToArray())
                {
                    if (c.dead) continue;
                    var m = hasArg ? Find(c.GetType(), name, 1) : null;
                    if (m != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) Invoke(c, m, new[] { arg });
                    else if ((m = Find(c.GetType(), name, 0)) != null) Invoke(c, m, null);
                    else continue;
                    any = true;
                }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var g = Clone(original as GameObject ?? (original as Component).go, map);
            foreach (var p in map) Copy(p.Key, p.Value, map);
            g.name += "(Clone)";
            g.tr.SetParent(parent, false);
            g.tr.position = position;
            g.tr.rotation = rotation;
            if (built == null) Activate(g);
            return (T)map[original];
        }

        static GameObject Clone(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject { name = s.name, act = s.act };
            map[s] = g;
            foreach (var c in s.comps) map[c] = g.Add(c.GetType());
            foreach (var t in s.tr.children) Clone(t.go, map).tr.SetParent(g.tr, false);
            return g;
        }

        static void Copy(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map), i);
                return n;
            }
            var t = v?.GetType();
            if (t != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) l.Add(Map(e, map));
                return l;
            }
            if (t == null || t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false)
                || t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly) return v;
            var r = Activator.CreateInstance(t, true);
            Copy(v, r, map);
            return r;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (!b.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b };
            c.stack.Push(routine);
            cos.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = frame;
            try
            {
                while (!c.done)
                {
                    var e = c.stack.Peek();
                    if (!e.MoveNext())
                    {
                        c.stack.Pop();
                        c.done = c.stack.Count == 0;
                        continue;
                    }
                    if (e.Current is IEnumerator n)
                    {
                        c.stack.Push(n);
                        continue;
                    }
                    c.wait = e.Current;
                    if (c.wait is WaitForSeconds s) c.until = Time.t + s.seconds;
                    return;
                }
            }
            catch (Exception x)
            {
                c.done = true;
                Console.WriteLine(x);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float wait;
        double until = -1;

        public WaitForSecondsRealtime(float time) => wait = time;

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.ut + wait;
                return Time.ut + 1e-6 < until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }
}
