// Stand-in for the Unity engine (not the real engine): the frame loop that the host drives, Invoke, coroutines,
// Instantiate as a deep copy, and the prefab rule of Resources.Load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames only when the host calls Tick or Frame, unlike Unity, whose player loop drives
    /// itself. Scripts, invokes, coroutines and delayed destroys wait in its lists, and Reset
    /// empties them for a new scene.
    /// </summary>
    public static class Engine
    {
        /// <summary>Game time of one frame of the loop, in seconds.</summary>
        public static float FrameTime = 0.05f;

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Object>> pendingDestroy = new List<KeyValuePair<float, Object>>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; }

        /// <summary>Drops every object, without their callbacks, and sets the clock back to zero: a new, empty scene.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Tree(root).ToList())
                {
                    foreach (Component c in go.components) c.destroyed = true;
                    go.destroyed = true;
                }
            behaviours.Clear(); roots.Clear(); prefabs.Clear(); invokes.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            Time.time = 0f; Time.deltaTime = 0f; Time.frameCount = 0;
            PlayerPrefs.DeleteAll();
            Input.ReleaseAll();
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Tick(float seconds)
        {
            float end = Time.time + seconds;
            do Frame(Math.Min(FrameTime, Math.Max(0f, end - Time.time))); while (Time.time < end - 1e-4f);
        }

        /// <summary>One frame: Start, Update, Invoke and coroutines, LateUpdate, then the destroys that are due.</summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour b in live)
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start", null); }
            foreach (MonoBehaviour b in live)
                if (b.started && b.isActiveAndEnabled) Call(b, "Update", null);
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.at > Time.time + 1e-4f || !invokes.Contains(e)) continue;
                if (e.repeat >= 0f) e.at += Math.Max(e.repeat, dt); else invokes.Remove(e);
                if (e.target != null) Call(e.target, e.method, null); else invokes.Remove(e);
            }
            foreach (Coroutine c in coroutines.ToArray())
                if (c.lastFrame != Time.frameCount && (c.owner == null || c.owner.gameObject.activeInHierarchy)) c.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in live)
                if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate", null);
            foreach (KeyValuePair<float, Object> d in pendingDestroy.ToArray())
                if (d.Key <= Time.time + 1e-4f) { pendingDestroy.Remove(d); DestroyNow(d.Value); }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methodCache.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                    if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
            return methodCache[(type, name, args)] = found;
        }

        /// <summary>Calls the named method with no argument, or with the value where it takes one; false when there is none.</summary>
        internal static bool Call(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            object[] args = null;
            if (m == null && (m = FindMethod(b.GetType(), name, 1)) != null) args = new[] { value };
            if (m == null) return false;
            try
            {
                object result = m.Invoke(b, args);
                // Any called method that returns an IEnumerator is run as a coroutine here, Update
                // and LateUpdate included, which Unity does not run as coroutines.
                if (result is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                // A script's exception leaves Frame here and skips the rest of that frame, whereas
                // Unity logs it and goes on with the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            Component c = type == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(type, true);
            if (c == go.transform) return c;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(r.type) == null) AddComponent(go, r.type, lifecycle);
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (lifecycle && go.activeInHierarchy) Wake(mb);
            }
            return c;
        }

        /// <summary>A component asked of a prefab-made object: its inspector fields filled as the prefab gives them, then woken.</summary>
        internal static Component AddPart(GameObject go, Type type)
        {
            Component c = AddComponent(go, type, false);
            Fill(c, 0);
            if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
            return c;
        }

        internal static void SetRoot(GameObject go, bool isRoot) { if (isRoot) roots.Add(go); else roots.Remove(go); }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy) { mb.onEnableCalled = true; Call(mb, "OnEnable", null); }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (GameObject g in Tree(go).ToList())
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (nowActive && g.activeInHierarchy) Wake(mb);
                    else if (!nowActive)
                    {
                        Sleep(mb);
                        StopCoroutines(mb);
                    }
                }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb); else Sleep(mb);
        }

        internal static void Destroy(Object o, float t)
        {
            if ((object)o != null) pendingDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, o));
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                go.transform.SetParent(null);
                roots.Remove(go);
                go.destroyed = true;
                go.transform.destroyed = true;
            }
            else if (o is Transform tr) DestroyNow(tr.gameObject);
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                    behaviours.Remove(mb);
                    invokes.RemoveAll(e => e.target == mb);
                    StopCoroutines(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static GameObject Find(string name)
        {
            foreach (GameObject root in roots)
                foreach (GameObject g in Tree(root))
                    if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        internal static T[] FindAll<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject root in roots.ToArray())
                if (root.activeInHierarchy) found.AddRange(root.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal static GameObject GameObjectOf(Object o) { return o as GameObject ?? (o as Component)?.gameObject; }

        // ---- Invoke and coroutines ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.target == target && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(e => e.target == target && e.method == method);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            c.Step();
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine = null)
        {
            foreach (Coroutine c in coroutines) if (c.owner == owner && (routine == null || c.root == routine)) c.done = true;
        }

        // ---- Instantiate: a deep copy whose references inside the copied hierarchy point at the copies ----

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = GameObjectOf(original);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
            copy.transform.SetParent(parent);
            foreach (GameObject g in Tree(copy).ToList())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && g.activeInHierarchy) Wake(mb);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, isPart = source.isPart };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = AddComponent(go, c.GetType(), false);
            foreach (Transform child in source.transform) CloneTree(child.gameObject, map).transform.SetParent(go.transform);
            return go;
        }

        internal static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                    if (Serialized(f)) yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                object value = CopyValue(f.GetValue(from), map, depth, out bool copied);
                if (copied) f.SetValue(to, value);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, out bool copied)
        {
            copied = true;
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth, out _), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map, depth, out _));
                return copy;
            }
            if (depth < 7 && v.GetType().IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                object copy = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            copied = false;
            return null;
        }

        // ---- The prefab rule of Resources.Load ----

        /// <summary>How many objects an inspector array gets: enough for every index the game uses.</summary>
        public const int ArraySize = 20;
        const int FillDepth = 3;
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        internal static Type FindComponentType(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in SafeTypes(a))
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) return t;
            return null;
        }

        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        /// <summary>The asset for a name: an object carrying the component type of that name, its inspector fields filled.</summary>
        internal static GameObject LoadPrefab(string path)
        {
            // A path always yields an object here. It is cached, named by the path's last segment,
            // and given a component of that name where such a type exists. Unity's Resources.Load
            // gives null for a path with no asset.
            if (prefabs.TryGetValue(path, out GameObject cached)) return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            GameObject go = new GameObject(name) { isAsset = true };
            Type type = FindComponentType(name);
            if (type != null) Fill(AddComponent(go, type, false), 0);
            prefabs[path] = go;
            return go;
        }

        static bool IsProjectType(Type t) { return t.Assembly != typeof(Engine).Assembly; }

        /// <summary>Fills a component's inspector fields, then adds what the layout file gives its prefab.</summary>
        static void Fill(Component owner, int depth)
        {
            if (!IsProjectType(owner.GetType())) return;
            FillFields(owner, owner.transform, depth);
            PrefabLayout.Apply(owner);
        }

        /// <summary>
        /// As Unity serialises: parts for GameObject and component fields (and arrays of them), an instance filled the
        /// same way for a [Serializable] class, an empty list for a List.
        /// </summary>
        static void FillFields(object owner, Transform parent, int depth)
        {
            foreach (FieldInfo f in Fields(owner.GetType()))
            {
                // Every null GameObject or component field gets a new child object here, and so
                // does each element of such an array. A Unity prefab leaves unassigned references
                // null.
                if (f.GetValue(owner) != null) continue;
                Type ft = f.FieldType;
                if (ft.IsArray && Fillable(ft.GetElementType()))
                {
                    Array arr = Array.CreateInstance(ft.GetElementType(), PrefabLayout.ArrayLength(owner.GetType(), f.Name, ArraySize));
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(NewPart(parent, ft.GetElementType(), f.Name + i, depth), i);
                    f.SetValue(owner, arr);
                }
                else if (Fillable(ft)) f.SetValue(owner, NewPart(parent, ft, f.Name, depth));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(owner, Activator.CreateInstance(ft));
            }
        }

        static bool Fillable(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract || IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && IsProjectType(t) && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object NewPart(Transform parent, Type t, string name, int depth)
        {
            GameObject child = new GameObject(name) { isPart = true };
            child.transform.SetParent(parent);
            if (t == typeof(GameObject)) return child;
            if (IsSerializableClass(t))
            {
                object value = Activator.CreateInstance(t, true);
                FillFields(value, child.transform, depth);
                return value;
            }
            Component c = AddComponent(child, t, false);
            if (depth + 1 < FillDepth && !(c is Transform)) Fill(c, depth + 1);
            return c;
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastFrame = -1;
        float resumeAt;
        Coroutine waitFor;

        internal void Step()
        {
            if (done || Time.time + 1e-4f < resumeAt || waitFor != null && !waitFor.done) return;
            lastFrame = Time.frameCount;
            waitFor = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                else if (y is Coroutine c) waitFor = c;
                // Anything yielded other than WaitForSeconds, a Coroutine or an enumerator resumes
                // on the next frame. So WaitForEndOfFrame waits a whole frame here, while Unity
                // resumes it late in the same frame.
                return;
            }
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static Object Load(string path, Type type)
        {
            // Each call gives a new 1×1 texture named by the path, instead of the asset Unity
            // would load, or null.
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = path };
            GameObject prefab = Engine.LoadPrefab(path);
            return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
        }

    }

    /// <summary>A component type that is added along with the one that carries this attribute.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
