// Stand-in for the Unity engine (the player loop, lifecycle, Instantiate, coroutines, scenes, Time, Screen,
// PlayerPrefs, Debug), written from the callers in src/. EngineHost is what the Unity player itself does; the host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs a single-threaded frame loop in the manner of Unity's player. Each Tick advances Time,
    /// then runs Start, Update, trigger checks, coroutines, Invoke, tweens and LateUpdate, then due
    /// destroys and queued scene loads, in that order. Instantiate copies public and SerializeField
    /// fields by reflection, and remaps references that point inside the cloned tree. PlayerPrefs
    /// keeps floats in a text file.
    /// </summary>
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    public static class EngineHost
    {
        // ---- host-facing ----
        public static Func<string, Action> SceneResolver;
        /// <summary>
        /// Logging is on only when UNITY_LOG is 1; otherwise Log is null and Debug.Log and LogError
        /// print nothing, unlike Unity, which always writes them to its log.
        /// </summary>
        public static TextWriter Log = Environment.GetEnvironmentVariable("UNITY_LOG") == "1" ? Console.Error : null;
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static void Boot(string sceneName)
        {
            LoadSingle(sceneName);
            RunDestroys();
        }

        public static void Tick(float dt = 1f / 30f)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            InputSystem.InputState.NextFrame();
            RunStarts();
            ForEachLive("Update");
            Physics.CheckTriggers();
            RunCoroutines();
            RunInvokes();
            DG.Tweening.DOTween.Step(Time.deltaTime);
            ForEachLive("LateUpdate");
            RunDestroys();
            var ops = sceneOps.ToArray();
            sceneOps.Clear();
            foreach (var op in ops) op();
            if (ops.Length > 0) RunDestroys();   // what a load's Awake destroyed is gone before the next frame
        }

        public static void Reset()
        {
            foreach (var g in all.ToArray())
                if (!g.destroyed && g.transform.parentT == null) DestroyNow(g);
            all.Clear(); behaviours.Clear(); Physics.colliders.Clear(); Physics.touching.Clear();
            loaded.Clear(); builders.Clear(); buildIndices.Clear(); sceneOps.Clear();
            coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            InputSystem.InputState.Clear();
            active = building = null;
            kept = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            SceneResolver = null; QuitRequested = false; frame = 0;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0; Time.timeScale = 1;
            Screen.SetResolution(1920, 1080, true);
            PlayerPrefs.floats = null;   // the file is kept, read again
        }

        public static GameObject CreatePrefab(string name) => new GameObject(name, typeof(Transform), true);

        public static void SetMousePosition(Vector2 screenPos) => InputSystem.InputState.mouse = screenPos;
        public static void SetMouseButton(int button, bool down) => InputSystem.InputState.buttons[button] = down;
        public static void SetKey(InputSystem.Key key, bool down) => InputSystem.InputState.keys[key] = down;

        /// <summary>
        /// The object gets its enter and click handlers called directly, with no raycast through
        /// the EventSystem, whereas Unity routes pointer events by raycasting.
        /// </summary>
        public static void Click(GameObject go)
        {
            var data = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = InputSystem.InputState.mouse };
            Send<EventSystems.IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            Send<EventSystems.IPointerClickHandler>(go, h => h.OnPointerClick(data));
            try { go.GetComponent<UI.Button>()?.onClick.Invoke(); } catch (Exception e) { LogException(e); }
        }
        public static void PointerEnter(GameObject go) =>
            Send<EventSystems.IPointerEnterHandler>(go, h => h.OnPointerEnter(new EventSystems.PointerEventData(EventSystems.EventSystem.current)));
        public static void PointerExit(GameObject go) =>
            Send<EventSystems.IPointerExitHandler>(go, h => h.OnPointerExit(new EventSystems.PointerEventData(EventSystems.EventSystem.current)));

        public static IEnumerable<GameObject> AllObjects => all.Where(g => !g.destroyed && !g.asset).ToList();
        public static IEnumerable<string> LoadedScenes => loaded.Select(s => s.name).ToList();

        // ---- state ----
        internal static readonly List<GameObject> all = new List<GameObject>();          // creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active, building, kept = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<string, int> buildIndices = new Dictionary<string, int>();
        static readonly List<Action> sceneOps = new List<Action>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static int frame;

        internal static SceneData DefaultScene()
        {
            if (building != null) return building;
            if (active == null) { active = new SceneData { name = "", buildIndex = 0, isLoaded = true }; loaded.Add(active); }
            return active;
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) Physics.colliders.Add(col);
        }

        internal static void SetScene(GameObject g, SceneData s, bool asset)
        {
            g.scene = s; g.asset = asset;
            foreach (var c in g.transform.children) SetScene(c.go, s, asset);
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            (Log ?? Console.Error).WriteLine("Exception: " + e);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (Exception e) { LogException(e); return null; }
        }

        // ---- lifecycle ----
        internal static void RefreshSelf(GameObject g)
        {
            bool on = !g.destroyed && !g.asset && g.scene != building && g.activeInHierarchy;
            foreach (var c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !ReferenceEquals(mb.go, g)) continue;
                if (on)
                {
                    if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                    if (mb.m_Enabled && !mb.enabledState && g.activeInHierarchy && !mb.destroyed) { mb.enabledState = true; Call(mb, "OnEnable"); }
                }
                else if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable"); }
                if (!on && mb.awoken) StopAll(mb);
            }
        }

        internal static void Refresh(GameObject g)
        {
            RefreshSelf(g);
            foreach (var c in g.transform.children.ToArray()) Refresh(c.go);
        }

        static void RunStarts()
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = behaviours[i];
                if (mb.started || !mb.enabledState || mb.destroyed) continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator e) StartRoutine(mb, e);
            }
        }

        static void ForEachLive(string message)
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = behaviours[i];
                if (mb.started && mb.enabledState && !mb.destroyed) Call(mb, message);
            }
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj) toDestroy.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            var due = toDestroy.Where(d => d.at <= Time.time + 1e-5f).ToList();
            toDestroy.RemoveAll(d => d.at <= Time.time + 1e-5f);
            foreach (var d in due) DestroyNow(d.obj);
            Compact();
        }

        static void Compact()
        {
            all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Physics.colliders.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var tree = new List<GameObject>();
                Collect(g, tree);
                foreach (var x in tree)
                    foreach (var mb in x.comps.OfType<MonoBehaviour>())
                    {
                        if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable"); }
                        StopAll(mb);
                    }
                foreach (var x in tree)
                    foreach (var mb in x.comps.OfType<MonoBehaviour>().ToArray())
                        if (mb.awoken) Call(mb, "OnDestroy");
                foreach (var x in tree)
                {
                    x.destroyed = true;
                    foreach (var c in x.comps) c.destroyed = true;
                }
                g.transform.parentT?.children.RemoveAll(x => ReferenceEquals(x, g.transform));
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable"); }
                    StopAll(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.go.comps.RemoveAll(x => ReferenceEquals(x, c));
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.transform.children) Collect(c.go, into);
        }

        internal static void KeepOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            while (g.transform.parentT != null) g = g.transform.parentT.go;
            SetScene(g, kept, false);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool place, Vector3 pos, Quaternion rot)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, map, pairs);
            foreach (var (a, b) in pairs) CopyFields(a, b, a.GetType(), typeof(Object), map);
            root.name = src.name + "(Clone)";
            if (parent != null)
            {
                root.transform.parentT = parent;
                parent.children.Add(root.transform);
                SetScene(root, parent.go.scene, parent.go.asset);
            }
            else SetScene(root, DefaultScene(), false);
            if (place) { root.transform.position = pos; root.transform.m_Rotation = rot; }
            else if (worldStays) root.transform.position = src.transform.position;
            Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, src.transform.GetType(), true) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
            Transform s = src.transform, t = g.transform;
            t.m_LocalPosition = s.m_LocalPosition; t.m_Rotation = s.m_Rotation; t.m_Euler = s.m_Euler; t.m_LocalScale = s.m_LocalScale;
            if (s is RectTransform sr) ((RectTransform)t).m_SizeDelta = sr.m_SizeDelta;
            map[src] = g; map[s] = t;
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(g, n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in s.children)
            {
                var cg = CloneTree(child.go, map, pairs);
                cg.transform.parentT = t;
                t.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, out var v)) f.SetValue(to, v);
                }
        }

        static bool PlainSerializable(Type t) =>
            t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);

        static bool TryCopy(object v, Type ft, Dictionary<Object, Object> map, out object r)
        {
            r = v;
            if (typeof(Object).IsAssignableFrom(ft) || ft == typeof(object))
            {
                if (v is Object o && map.TryGetValue(o, out var m)) r = m;
                return v == null || v is Object || v is string || v.GetType().IsValueType;
            }
            if (ft.IsValueType || ft == typeof(string)) return true;
            if (ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                if (v == null) return true;
                var src = (IList)v;
                IList dst = ft.IsArray ? Array.CreateInstance(et, src.Count) : (IList)Activator.CreateInstance(ft);
                for (int i = 0; i < src.Count; i++)
                {
                    if (!TryCopy(src[i], et, map, out var e)) return false;
                    if (ft.IsArray) dst[i] = e; else dst.Add(e);
                }
                r = dst;
                return true;
            }
            if (!PlainSerializable(ft)) return false;
            if (v == null) return true;
            Type vt = v.GetType();
            r = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
            CopyFields(v, r, vt, typeof(object), map);
            return true;
        }

        // ---- coroutines and Invoke ----
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb) && co.root == routine) Finish(co);
        }

        static void StopAll(MonoBehaviour mb)
        {
            foreach (var co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb)) Finish(co);
            coroutines.RemoveAll(c => c.done);
        }

        static void Finish(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            foreach (var w in coroutines.ToArray())
                if (!w.done && w.wait == co) Step(w);
        }

        static void Step(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(ex); Finish(co); return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (y is Coroutine c && c.done || y is AsyncOperation op && op.isDone) continue;
                co.wait = y;
                co.waitFrame = frame;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.done || frame <= co.waitFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.waitUntil - 1e-5f;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
                if (Ready(co)) Step(co);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float t) => invokes.Add((mb, method, Time.time + t, frame));

        static void RunInvokes()
        {
            var due = invokes.Where(i => frame > i.frame && Time.time >= i.at - 1e-5f).ToList();
            invokes.RemoveAll(i => frame > i.frame && Time.time >= i.at - 1e-5f);
            foreach (var i in due)
                if (i.mb) Call(i.mb, i.method);
        }

        // ---- scenes ----
        static Action Resolve(string name)
        {
            if (builders.TryGetValue(name, out var b)) return b;
            b = SceneResolver?.Invoke(name);
            if (b == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return b;
        }

        static SceneData Build(string name, Action builder)
        {
            // Build indices are handed out in the order scenes are first loaded, starting at 1,
            // whereas Unity takes them from the build settings list starting at 0.
            if (!buildIndices.TryGetValue(name, out int index)) buildIndices[name] = index = buildIndices.Count + 1;
            var s = new SceneData { name = name, buildIndex = index, isLoaded = true };
            loaded.Add(s);
            if (active == null || !active.isLoaded) active = s;
            int from = all.Count;
            var before = building;
            building = s;
            try { builder(); }
            finally { building = before; }
            for (int i = from; i < all.Count; i++)
                if (!all[i].destroyed && !all[i].asset) RefreshSelf(all[i]);
            return s;
        }

        static void LoadSingle(string name)
        {
            var builder = Resolve(name);
            if (builder == null) return;
            foreach (var g in all.ToArray())
                if (!g.destroyed && !g.asset && g.scene != kept && g.transform.parentT == null) DestroyNow(g);
            foreach (var s in loaded) s.isLoaded = false;
            loaded.Clear();
            active = null;
            Compact();
            active = Build(name, builder);
        }

        static void Unload(int buildIndex)
        {
            var s = loaded.FirstOrDefault(x => x.buildIndex == buildIndex);
            if (s == null) return;
            foreach (var g in all.ToArray())
                if (!g.destroyed && !g.asset && g.scene == s && g.transform.parentT == null) DestroyNow(g);
            loaded.Remove(s);
            s.isLoaded = false;
            if (active == s) active = loaded.FirstOrDefault();
            Compact();
        }

        internal static void QueueLoad(string name, bool additive, AsyncOperation op)
        {
            sceneOps.Add(() =>
            {
                if (!additive) LoadSingle(name);
                else { var b = Resolve(name); if (b != null) Build(name, b); }
                if (op != null) op.isDone = true;
            });
        }

        internal static void QueueUnload(int buildIndex, AsyncOperation op) =>
            sceneOps.Add(() => { Unload(buildIndex); op.isDone = true; });

        static void Send<T>(GameObject go, Action<T> act) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parentT)
            {
                var hs = t.go.comps.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs)
                    try { act(h); } catch (Exception e) { LogException(e); }
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        /// <summary>
        /// Both calls write only to EngineHost.Log, so stack traces and log types are lost.
        /// </summary>
        public static void Log(object message) => EngineHost.Log?.WriteLine(message);
        public static void LogError(object message) => EngineHost.Log?.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        /// <summary>
        /// The platform is always LinuxPlayer and the version always "1.0", whatever the machine,
        /// unlike Unity, which reports the real runtime and the project's version.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        /// <summary>
        /// Only a flag is set for the host to read; the loop keeps running, unlike a Unity player,
        /// which closes.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height + " @ 60Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// Dpi and the resolution list are fixed values; Unity reads them from the display.
        /// </summary>
        public static float dpi => 96f;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions => new[] { R(1280, 720), R(1600, 900), R(1920, 1080), R(2560, 1440) };
        static Resolution R(int w, int h) => new Resolution { width = w, height = h };
        /// <summary>
        /// The fullscreen argument is ignored, and only the reported width and height change.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, float> floats;

        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("PLAYERPREFS_DIR") is string d && d != ""
            ? d : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "tactics-standin"), "playerprefs.txt");

        static Dictionary<string, float> Floats()
        {
            if (floats != null) return floats;
            floats = new Dictionary<string, float>();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int i = line.LastIndexOf('=');
                    if (i > 0 && float.TryParse(line.Substring(i + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                        floats[line.Substring(0, i)] = f;
                }
            return floats;
        }

        public static float GetFloat(string key, float defaultValue = 0f) => Floats().TryGetValue(key, out float f) ? f : defaultValue;

        /// <summary>
        /// Every SetFloat rewrites the whole file at once, unlike Unity, which writes PlayerPrefs
        /// to disk on Save or quit. Only float keys exist in this store.
        /// </summary>
        public static void SetFloat(string key, float value)
        {
            Floats()[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, floats.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing, which is the same as Unity outside the editor.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.isLoaded;
    }

    public static class SceneManager
    {
        public static int sceneCount => EngineHost.loaded.Count;
        public static Scene GetActiveScene() => new Scene { data = EngineHost.active };
        public static Scene GetSceneAt(int index) => new Scene { data = EngineHost.loaded[index] };
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            EngineHost.active = scene.data;
            return true;
        }
        public static void LoadScene(string sceneName) => EngineHost.QueueLoad(sceneName, false, null);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineHost.QueueLoad(sceneName, mode == LoadSceneMode.Additive, op);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            EngineHost.QueueUnload(sceneBuildIndex, op);
            return op;
        }
    }
}
