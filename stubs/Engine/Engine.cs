// Stand-in for the engine's player loop, scene and resource loading (UnityEngine.Time,
// SceneManagement.SceneManager, Resources), plus Engine, the entry the host drives: it registers
// scenes and prefabs built in code, loads scenes and steps frames in game time (no real sleeping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static double time;
        internal static int frameCount;
        internal static string activeScene = "";
        static long nextOrder;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Timed> invokes = new List<Timed>();
        static readonly List<Timed> destroys = new List<Timed>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int buildingPrefab;
        static bool loadingScene;
        static string pendingScene;
        // Stand-ins keep process-wide state (a logged-in user, loaded ads); Reset clears it through these.
        internal static event Action Resetting;

        class Timed { public double at; public MonoBehaviour owner; public string name; public Action action; public Object target; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }
        public static string ActiveScene { get { return activeScene; } }
        public static IEnumerable<GameObject> Objects { get { return Live(); } }

        // A clean engine: every object gone (no OnDestroy), no timers, game time back at zero.
        public static void Reset()
        {
            foreach (GameObject go in objects) Kill(go);
            foreach (GameObject go in prefabs.Values) Kill(go);
            objects.Clear(); prefabs.Clear(); invokes.Clear(); destroys.Clear(); coroutines.Clear();
            time = 0; frameCount = 0; activeScene = ""; pendingScene = null;
            PlayerPrefs.Reload();
            if (Resetting != null) Resetting();
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform t in go.transform.children) Kill(t.gameObject);
        }

        internal static List<GameObject> Live()
        {
            return objects.Where(o => !o.destroyed).ToList();
        }

        internal static void Register(GameObject go)
        {
            go.order = nextOrder++;
            if (buildingPrefab > 0) { go.isPrefab = true; return; }
            objects.Add(go);
        }

        internal static GameObject LoadPrefab(string path)
        {
            GameObject go;
            if (prefabs.TryGetValue(path, out go) && go) return go;
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build)) return null;
            buildingPrefab++;
            try { go = build(); }
            finally { buildingPrefab--; }
            go.name = path.Substring(path.LastIndexOf('/') + 1);
            prefabs[path] = go;
            return go;
        }

        public static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in Live())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            activeScene = name;
            long first = nextOrder;
            loadingScene = true;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loadingScene = false; }
            foreach (GameObject go in Live())
                if (go.order >= first && go.transform.parent == null) AwakeTree(go);
            Console.WriteLine("[engine] scene " + name + " loaded");
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        // One frame; input, when given, is delivered after the frame's Start calls, as the engine's
        // event system does in its Update.
        public static void Step(Action input = null)
        {
            time += FrameTime;
            frameCount++;
            var live = Behaviours();
            foreach (MonoBehaviour mb in live)
            {
                if (mb.started || !mb.awoken || !Runs(mb)) continue;
                mb.started = true;
                object r = CallMessage(mb, "Start", null);
                if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, null);
            }
            foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) CallMessage(mb, "FixedUpdate", null);
            if (input != null) Guard(input);
            foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) CallMessage(mb, "Update", null);
            foreach (Timed t in invokes.ToArray())
            {
                if (t.at > time + 1e-4 || !invokes.Remove(t)) continue;
                if (t.action != null) Guard(t.action);
                else if (t.owner) CallMethod(t.owner, t.name, null, false);
            }
            ResumeCoroutines(false);
            ResumeCoroutines(true);
            Flush();
        }

        // Runs what is due at the end of a frame: destruction, then a requested scene load.
        public static void Flush()
        {
            foreach (Timed t in destroys.ToArray())
                if (t.at <= time + 1e-4 && destroys.Remove(t)) DestroyNow(t.target);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && !mb.gameObject.pendingDestroy && mb.gameObject.activeInHierarchy;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in Live())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (loadingScene || go.isPrefab || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.awoken) continue;
                mb.awoken = true;
                CallMessage(mb, "Awake", null);
            }
            foreach (Transform t in go.transform.children.ToArray()) AwakeTree(t.gameObject);
        }

        // Schedules work for the stand-ins of outside services, on game time.
        internal static void Schedule(float delay, Action action)
        {
            invokes.Add(new Timed { at = time + delay, action = action });
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is GameObject && delay <= 0) ((GameObject)obj).pendingDestroy = true;
            destroys.Add(new Timed { at = time + delay, target = obj });
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = obj as Component;
                if (c != null && !(c is Transform)) { c.gameObject.components.Remove(c); Finish(c); }
                obj.destroyed = true;
                return;
            }
            foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
            foreach (Component c in go.components.ToArray()) Finish(c);
            go.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        static void Finish(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && mb.awoken) CallMessage(mb, "OnDestroy", null);
            c.destroyed = true;
        }

        // ---- Invoke and messages, found by name: private ones and base classes' too, the most derived first.

        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.FullName + ":" + name + ":" + withArg;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (mi.Name == name && (mi.GetParameters().Length == 0 || withArg && mi.GetParameters().Length == 1)) { m = mi; break; }
            methods[key] = m;
            return m;
        }

        internal static object CallMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, arg != null);
            return m == null ? null : Call(mb, m, arg);
        }

        internal static object CallMethod(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            return Call(mb, m, arg);
        }

        static object Call(object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
        {
            invokes.Add(new Timed { at = time + delay, owner = mb, name = name });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(t => ReferenceEquals(t.owner, mb) && (name == null || t.name == name));
        }

        // ---- Coroutines: run at once to their first yield, then resumed each frame.

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waitingOn = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.stack.Clear(); break; }
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.stack.Push((IEnumerator)y); continue; }
                co.waitingOn = y;
                co.yieldedFrame = frameCount;
                if (y is WaitForSeconds) co.resumeAt = time + ((WaitForSeconds)y).seconds;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            StopInactiveCoroutines();
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                object w = co.waitingOn;
                if (w is WaitForEndOfFrame != endOfFrame) continue;
                if (!endOfFrame && co.yieldedFrame >= frameCount) continue;
                if (w is WaitForSeconds && co.resumeAt > time + 1e-4) continue;
                if (w is Coroutine && !((Coroutine)w).done) continue;
                if (w is CustomYieldInstruction && ((CustomYieldInstruction)w).keepWaiting) continue;
                if (w is AsyncOperation && !((AsyncOperation)w).isDone) continue;
                Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb) && which(co)) { co.done = true; coroutines.Remove(co); }
        }

        // Coroutines end with their object: when it is destroyed or deactivated.
        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); }
        }
    }

    // Instantiate copies a hierarchy with the serialized fields of its components (public or
    // [SerializeField]); references into the copied hierarchy are pointed at the copies.
    static class Cloner
    {
        internal static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object Instantiate(Object original)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null) return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            Engine.AwakeTree(copy);
            return map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.m_Tag = source.m_Tag;
            go.m_Active = source.m_Active;
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c is Transform && c.GetType() != typeof(Transform)) go.AddComponent(c.GetType());
                else if (!(c is Transform))
                {
                    var n = (Component)Create(c.GetType());
                    n.m_GameObject = go;
                    go.components.Add(n);
                }
                map[c] = c is Transform ? go.transform : go.components[go.components.Count - 1];
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = Copy(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || !(f.IsPublic && (f.Attributes & FieldAttributes.NotSerialized) == 0 || f.IsDefined(typeof(SerializeField), false))) continue;
                    object v;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, out v)) f.SetValue(to, v);
                }
        }

        static bool Serializable(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            if (type.IsValueType || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o;
                if (value != null && map.TryGetValue((Object)value, out o)) result = o;
                return true;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                if (value != null) result = ((Events.UnityEventBase)value).CopyPersistent(map);
                return true;
            }
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            Type element = type.IsArray ? type.GetElementType() : isList ? type.GetGenericArguments()[0] : null;
            if (element == null || !Serializable(element)) return false;
            if (value == null) return true;
            var items = new List<object>();
            foreach (object item in (IEnumerable)value)
            {
                object c;
                TryCopy(item, element, map, out c);
                items.Add(c);
            }
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                result = a;
            }
            else
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (object item in items) l.Add(item);
                result = l;
            }
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float fixedDeltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)Engine.time; } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadPrefab(path); }
        public static T Load<T>(string path) where T : Object
        {
            GameObject go = Engine.LoadPrefab(path);
            if (go == null) return null;
            return go is T ? go as T : go.GetComponent<T>();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // Loading happens at the end of the current frame, as in the engine.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
