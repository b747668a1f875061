// Stand-in for the engine's player loop: the live objects, the lifecycle calls, Invoke, coroutines,
// end-of-frame Destroy, Instantiate's deep copy and the main-thread SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal static readonly HashSet<Object> persistent = new HashSet<Object>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        public static int frameCount;
        public static readonly FrameContext Context = new FrameContext();

        internal static void Register(GameObject go) => objects.Add(go);
        internal static GameObject[] Objects() { objects.RemoveAll(o => o.destroyed); return objects.ToArray(); }
        internal static MonoBehaviour[] Behaviours() { behaviours.RemoveAll(b => b.destroyed); return behaviours.ToArray(); }

        /// <summary>The live objects with no parent, in creation order.</summary>
        public static IEnumerable<GameObject> Roots()
        {
            foreach (var o in Objects()) if (o.transform.parent == null && !o.hidden) yield return o;
        }

        public static Component[] ComponentsOf(GameObject go) => go.components.ToArray();

        public static string PathOf(GameObject go)
        {
            var t = go.transform;
            string path = t.name;
            while ((t = t.parent) != null) path = t.name + "/" + path;
            return path;
        }

        internal static void Added(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (!building && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void EnabledNow(MonoBehaviour mb)
        {
            if (!building && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (building || go.isAsset) return;
            if (go.activeInHierarchy && !was) Activate(go.transform);
        }

        /// <summary>Awake (once) and OnEnable for every component of an active subtree.</summary>
        public static void Activate(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && t.gameObject.activeInHierarchy) Wake(mb);
            foreach (var ch in t.children.ToArray()) Activate(ch);
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name + args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
            return methods[(type, name + args)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m != null) Guard(() => m.Invoke(mb, null));
        }

        internal static void CallByName(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name, 1);
            if (m != null) Guard(() => m.Invoke(mb, new[] { arg }));
            else if ((m = Find(mb.GetType(), name, 0)) != null) Guard(() => m.Invoke(mb, null));
        }

        /// <summary>Runs game code; an exception is logged and the frame goes on, as in the engine.</summary>
        public static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine($"[exception] {e.GetType().Name}: {e.Message}\n{e.StackTrace}");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var c = new Coroutine { owner = mb, routine = routine };
            Advance(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        /// <summary>Runs the routine to its next yield: null waits a frame, WaitForSeconds its time.</summary>
        static void Advance(Coroutine c)
        {
            c.frame = frameCount;
            bool moved = false;
            Guard(() => moved = c.routine.MoveNext());
            if (!moved) c.done = true;
            else c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
        }

        internal static void Invoke(MonoBehaviour mb, string method, float t) => invokes.Add((mb, method, Time.time + t));

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            destroyQueue.Add((obj, t > 0 ? Time.time + t : -1));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.destroyed = true;
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in go.components.ToArray())
                    if (c is Transform) c.destroyed = true; else DestroyNow(c);
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>One frame: posted continuations, Start, Update, Invoke, coroutines, FixedUpdate,
        /// LateUpdate, then the destroys that are due.</summary>
        public static void Step()
        {
            frameCount++;
            Time.Advance(FrameTime);
            SynchronizationContext.SetSynchronizationContext(Context);
            Context.RunPending();
            foreach (var mb in Behaviours())
                if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
            Each("Update");
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time) continue;
                invokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.method);
            }
            foreach (var c in coroutines.ToArray())
            {
                if (c.stopped || c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (c.frame == frameCount || Time.time < c.resumeAt) continue;
                Advance(c);
                if (c.done) coroutines.Remove(c);
            }
            // Runs once per frame, after Update and coroutines. Unity runs FixedUpdate zero or
            // more times per frame on its fixed timestep, before Update.
            Each("FixedUpdate");
            Each("LateUpdate");
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.due > Time.time) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static void Each(string method)
        {
            foreach (var mb in Behaviours())
                if (mb.started && Live(mb)) Call(mb, method);
        }
    }

    /// <summary>The main loop's SynchronizationContext: a post runs at the start of the next frame.</summary>
    public sealed class FrameContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
        /// <summary>
        /// Runs the callback at once on the calling thread. Unity's context does so only on the
        /// main thread and otherwise waits for the main loop to run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;

        internal void RunPending()
        {
            (SendOrPostCallback, object)[] items;
            lock (queue) { items = queue.ToArray(); queue.Clear(); }
            foreach (var (d, s) in items) Engine.Guard(() => d(s));
        }
    }

    /// <summary>Instantiate: a new object of each component, serialized fields copied deep, references
    /// inside the cloned hierarchy pointed at the clones.</summary>
    public static class Cloner
    {
        public static Object Instantiate(Object original)
        {
            switch (original)
            {
                case GameObject go: return CloneObject(go);
                case Component c:
                    var clone = CloneObject(c.gameObject);
                    return clone.components[c.gameObject.components.IndexOf(c)];
                default:
                    // A shallow copy, so arrays and lists stay shared with the original. Unity
                    // copies a ScriptableObject through serialization, giving it its own.
                    var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                    copy.name = original.name + "(Clone)";
                    return copy;
            }
        }

        static GameObject CloneObject(GameObject src)
        {
            bool prev = Engine.building;
            Engine.building = true;
            var map = new Dictionary<Object, Object>();
            var root = Tree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            root.name = src.name + "(Clone)";
            Engine.building = prev;
            if (!prev) Engine.Activate(root.transform);
            return root;
        }

        static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, false) { tag = src.tag, layer = src.layer };
            go.activeField = src.activeField;
            map[src] = go;
            var st = src.transform; var t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (var ch in st.children)
            {
                var cc = Tree(ch.gameObject, map);
                cc.transform.parentT = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        /// <summary>Public or [SerializeField] instance fields, not readonly or [NonSerialized], of a
        /// serializable type, declared below Component.</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                    return arr;
                case IList list:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(CloneValue(x, map));
                    return nl;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
