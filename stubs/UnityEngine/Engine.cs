// Stand-in for the Unity player itself (no such class in Unity): the loaded scene, the frame loop
// (Awake, Start, Update, OnMouseDown, coroutines, deferred Destroy), scene loading and
// UnitySendMessage. A host drives it with Frame() and reads what the scripts print through Log and
// what they send to the native app through ToApp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> sceneRoots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingLoad;
        static bool loading;

        /// <summary>Debug output: ("log" | "warning" | "exception", text).</summary>
        public static Action<string, string> Log = (kind, text) => Console.WriteLine(kind + ": " + text);
        /// <summary>Messages the scripts send to the native app.</summary>
        public static Action<string> ToApp = message => Console.WriteLine("to app: " + message);
        /// <summary>Runs after every Update of a frame (DOTween's tweens advance here).</summary>
        public static event Action AfterUpdate;

        /// <summary>Registers the code that builds a scene, as a scene file would hold it.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Loads a scene at once: the old scene goes, the new one is built and every active object wakes.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in sceneRoots.ToArray()) DestroyNow(go);
            sceneRoots.Clear();
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            foreach (GameObject go in sceneRoots.ToArray()) Wake(go);
        }

        /// <summary>
        /// Unity loads a scene asynchronously, over frames; here nothing happens until the next
        /// Frame, which builds the whole scene at once and then sets isDone.
        /// </summary>
        internal static AsyncOperation LoadSceneAsync(string name)
        {
            pendingScene = name;
            return pendingLoad = new AsyncOperation();
        }

        /// <summary>Takes a hierarchy out of the scene: it becomes a prefab (no Awake, no Update, not found).</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            sceneRoots.Remove(go);
            return go;
        }

        internal static void Wake(GameObject go)
        {
            if (!loading && go.inScene && go.activeInHierarchy) Activate(go, true, true);
        }

        /// <summary>Awake (the first time) and OnEnable on activation; OnDisable on deactivation, which stops coroutines.</summary>
        static void Activate(GameObject go, bool on, bool top = false)
        {
            if (go.destroyed || (!top && !go.activeSelf)) return;
            bool first = on && !go.awake;
            if (on) go.awake = true;
            foreach (Component c in go.components.ToArray())
            {
                if (first) Awake(c);
                if (c is Behaviour b && b.enabled) Call(b, on ? "OnEnable" : "OnDisable");
                if (!on && c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject, on);
        }

        internal static void Enable(Component c)
        {
            Awake(c);
            if (c is Behaviour b && b.enabled) Call(b, "OnEnable");
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) return;
                mb.awoken = true;
            }
            Call(c, "Awake");
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Wake(go);
            if (wasActive && !now && go.inScene) Activate(go, false, true);
        }

        static object Call(Component c, string method)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(c, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Exception(e.InnerException); }
            return null;
        }

        internal static void Exception(Exception e) => Log("exception", e.GetType().Name + ": " + e.Message + " " + FirstFrame(e));

        static string FirstFrame(Exception e)
        {
            string trace = e.StackTrace ?? string.Empty;
            string line = trace.Split('\n').FirstOrDefault(l => !l.Contains(" UnityEngine.") && !l.Contains(" System.")) ?? string.Empty;
            return line.Trim();
        }

        static IEnumerable<GameObject> All(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject d in All(child.gameObject)) yield return d;
        }

        /// <summary>Every object of the scene that is active in the hierarchy, in hierarchy order.</summary>
        internal static IEnumerable<GameObject> ActiveObjects() =>
            sceneRoots.ToArray().SelectMany(All).Where(g => !g.destroyed && g.activeInHierarchy);

        static List<MonoBehaviour> Behaviours() =>
            ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>One frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.NextFrame();
            if (pendingScene != null)
            {
                string name = pendingScene;
                AsyncOperation op = pendingLoad;
                pendingScene = null;
                LoadScene(name);
                op.isDone = true;
            }
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "Update");
            // Unity sends OnMouseDown in its input phase, before the frame's Update calls; here it
            // comes after them, and only when mouse button 0 goes down.
            if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main?.ScreenPointToRay(Input.mousePosition) ?? default, out RaycastHit hit))
                foreach (MonoBehaviour mb in hit.collider.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    if (mb.enabled) Call(mb, "OnMouseDown");
            AfterUpdate?.Invoke();
            foreach (MonoBehaviour mb in Behaviours())
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (!co.finished && Ready(co)) Step(co);
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        static bool Ready(Coroutine co)
        {
            if (co.frame >= Time.frameCount) return false;
            switch (co.waitingFor)
            {
                case WaitForSeconds w: return Time.time >= w.until;
                case WWW www: www.WaitDone(); return true;
                case AsyncOperation op: return op.isDone;
                case Coroutine inner: return inner.finished;
                default: return true;
            }
        }

        /// <summary>Runs a coroutine to its next yield.</summary>
        internal static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Exception(e);
                    more = false;
                    co.stack.Clear();
                    break;
                }
                if (co.finished) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w && w.until < 0) w.until = Time.time + w.seconds;
                co.waitingFor = y;
                co.frame = Time.frameCount;
                return;
            }
            co.finished = true;
            co.owner.coroutines.Remove(co);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                // As in Unity, a live object's enabled behaviours get OnDisable before they go.
                if (go.inScene && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) if (c is Behaviour b && b.enabled) Call(b, "OnDisable");
                foreach (Component c in go.components) { c.destroyed = true; (c as MonoBehaviour)?.StopAllCoroutines(); }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                sceneRoots.Remove(go);
                go.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                (c as MonoBehaviour)?.StopAllCoroutines();
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        /// <summary>The scene object at a hierarchy path ("Canvas/panel/#2" takes the third child), active or not.</summary>
        public static GameObject FindPath(string path)
        {
            GameObject current = null;
            foreach (string part in path.Split('/'))
            {
                IEnumerable<GameObject> level = current == null ? sceneRoots.ToArray() : current.transform.children.Select(t => t.gameObject);
                current = part.StartsWith("#") && current != null
                    ? current.transform.children.ElementAtOrDefault(int.Parse(part.Substring(1)))?.gameObject
                    : level.FirstOrDefault(g => g.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public static string PathOf(GameObject go) =>
            go.transform.parentTransform == null ? go.name : PathOf(go.transform.parentTransform.gameObject) + "/" + go.name;

        /// <summary>UnitySendMessage: calls a public method by name on every script of the active object.</summary>
        public static bool SendMessage(string objectName, string method, string arg)
        {
            GameObject go = GameObject.Find(objectName);
            bool found = false;
            foreach (MonoBehaviour c in go?.components.OfType<MonoBehaviour>().ToArray() ?? new MonoBehaviour[0])
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                if (m == null) continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null
                    : new[] { Convert.ChangeType(arg ?? string.Empty, ps[0].ParameterType, CultureInfo.InvariantCulture) };
                try
                {
                    object result = m.Invoke(c, args);
                    if (result is IEnumerator routine) c.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Exception(e.InnerException); }
            }
            return found;
        }

        /// <summary>The scene under a path (or all of it), one line an object.</summary>
        public static IEnumerable<string> Tree(string path = null)
        {
            IEnumerable<GameObject> tops = path == null ? sceneRoots.ToArray() : new[] { FindPath(path) }.Where(g => g != null);
            foreach (GameObject top in tops)
                foreach (GameObject go in All(top))
                    yield return Describe(go);
        }

        static string F(float f) => (Math.Abs(f) < 0.0005f ? 0f : f).ToString("0.###", CultureInfo.InvariantCulture);
        static string V(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";

        public static string Describe(GameObject go)
        {
            var parts = new List<string> { PathOf(go), go.activeSelf ? (go.activeInHierarchy ? "active" : "active(hidden)") : "inactive" };
            parts.Add("pos" + V(go.transform.localPosition));
            parts.Add("rot" + V(go.transform.localEulerAngles));
            foreach (Component c in go.components)
                switch (c)
                {
                    case UI.Toggle t: parts.Add("Toggle:" + (t.isOn ? "on" : "off")); break;
                    case UI.Text t: parts.Add("Text:\"" + t.text + "\""); break;
                    case UI.Image i: parts.Add("Image:" + (i.sprite?.texture?.name ?? "none")); break;
                    case UI.RawImage r: parts.Add("RawImage:" + (r.texture?.name ?? "none")); break;
                    case UI.ScrollRect s: parts.Add("Scroll:" + F(s.verticalNormalizedPosition)); break;
                    case Renderer r:
                        parts.Add("Renderer:" + (r.sharedMaterial.mainTexture?.name ?? "none"));
                        if (r.sharedMaterial.GetTexture("_UV2Tex") is Texture uv2) parts.Add("_UV2Tex:" + uv2.name);
                        break;
                    case Animator a: parts.Add("Animator:" + string.Join(",", a.triggers)); break;
                }
            return string.Join(" ", parts);
        }
    }

    /// <summary>
    /// Time moves only by the deltaTime each Frame call passes, never by real time as in Unity.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until = -1;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Only isDone is kept; Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
