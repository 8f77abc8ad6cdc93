// Stand-in for the Unity engine's player services: Input (touches and mouse fed by the host),
// Application, Debug, Resources, the Android bridge, and the rendering and physics pieces the
// scripts touch (Camera, Renderer, Material, Shader, Texture2D, Sprite, BoxCollider, Physics,
// Animator). Nothing is drawn: textures keep their size and name so a host can show them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        internal bool overUI;
    }

    public static class Input
    {
        static readonly List<Touch> pending = new List<Touch>();
        static readonly Dictionary<int, Touch> down = new Dictionary<int, Touch>();
        static Touch[] current = new Touch[0];
        static bool mousePending, mouseHeld, mouseDownNext, mouseDown, mouseOverUI;
        static Vector3 mouseNext;

        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

        /// <summary>Host side: one touch for the next frame; its deltaPosition is taken from the finger's last position.</summary>
        public static void QueueTouch(int fingerId, TouchPhase phase, float x, float y, bool overUI)
        {
            var pos = new Vector2(x, y);
            Vector2 delta = phase != TouchPhase.Began && down.TryGetValue(fingerId, out Touch last) ? pos - last.position : new Vector2(0, 0);
            pending.RemoveAll(t => t.fingerId == fingerId);
            pending.Add(new Touch { fingerId = fingerId, phase = phase, position = pos, deltaPosition = delta, overUI = overUI });
        }

        /// <summary>Host side: the mouse button for the next frame (pressed goes down or stays held; released lets go).</summary>
        public static void QueueMouse(bool pressed, float x, float y, bool overUI)
        {
            mousePending = true;
            mouseDownNext = pressed && !mouseHeld;
            mouseHeld = pressed;
            mouseNext = new Vector3(x, y, 0);
            mouseOverUI = overUI;
        }

        public static bool HasPending => pending.Count > 0 || mousePending;
        public static bool IsQueued(int fingerId) => pending.Any(t => t.fingerId == fingerId);
        public static bool MouseQueued => mousePending;

        internal static void NextFrame()
        {
            var frame = new List<Touch>();
            foreach (Touch held in down.Values.ToArray())
                if (!pending.Any(t => t.fingerId == held.fingerId))
                    frame.Add(new Touch { fingerId = held.fingerId, phase = TouchPhase.Stationary, position = held.position, overUI = held.overUI });
            frame.AddRange(pending);
            pending.Clear();
            foreach (Touch t in frame)
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) down.Remove(t.fingerId);
                else down[t.fingerId] = t;
            current = frame.OrderBy(t => t.fingerId).ToArray();
            mouseDown = mousePending && mouseDownNext;
            if (mousePending) mousePosition = mouseNext;
            mousePending = false;
            if (current.Length > 0) mousePosition = current[0].position;
        }

        /// <summary>Whether the pointer is over a UI element: a touch by its finger; the mouse (-1) follows the first touch.</summary>
        internal static bool OverUI(int pointerId)
        {
            if (pointerId >= 0) return current.Any(t => t.fingerId == pointerId && t.overUI);
            return current.Length > 0 ? current[0].overUI : mouseOverUI && (mouseHeld || mouseDown);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// This is settable here so a host can choose it, unlike Unity, where internetReachability
        /// is read-only and reports the device's real network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Like the editor playing the Android build target: not a mobile platform.</summary>
        public static bool isMobilePlatform => false;

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from an environment variable or the temp directory and is
                // created on each read, unlike Unity, which gives a fixed per-application folder
                // of the platform.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadSceneAsync(name);
        /// <summary>The host's player keeps running: it ends when the host does.</summary>
        public static void Quit() { }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log("log", message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Engine.Log("warning", message?.ToString() ?? "Null");
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is unloaded and the operation is already done, unlike Unity, which frees
        /// unreferenced assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public class AndroidJavaObject
    {
        internal readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }

        /// <summary>The activity's sendMessageToAndroid hands the message to the native app.</summary>
        public void Call(string methodName, params object[] args)
        {
            // Only this one method is known and any other name throws, unlike Unity, which
            // forwards any call to the Java object.
            if (methodName == "sendMessageToAndroid") Engine.ToApp(Convert.ToString(args[0]));
            else throw new MissingMethodException(className, methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) where T : class
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return new AndroidJavaObject("currentActivity") as T;
            throw new MissingFieldException(className, fieldName);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, unlike Unity, which returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; } = TextureFormat.RGBA32;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }

        /// <summary>Takes size from a PNG header; anything else is Unity's 8x8 "?" texture.</summary>
        internal void LoadImage(byte[] data, string name)
        {
            bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            width = png ? ReadInt(data, 16) : 8;
            height = png ? ReadInt(data, 20) : 8;
            this.name = png ? name : "?";
        }

        static int ReadInt(byte[] d, int at) => (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored, unlike Unity, whose sprite takes its area and pivot from
        /// them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            foreach (var pair in source.textures) textures[pair.Key] = pair.Value;
        }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture texture) => textures[name] = texture;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
    }

    public class Renderer : Component
    {
        bool ownMaterial;
        public Material sharedMaterial { get; set; } = new Material(Shader.Find("Standard"));

        /// <summary>Per renderer: the first access copies the shared material.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }

        internal override Component CloneComponent()
        {
            var c = (Renderer)base.CloneComponent();
            c.ownMaterial = false;
            return c;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest active BoxCollider the ray passes through, tested in the box's own space.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            // Only BoxColliders are tested, and a ray starting inside a box hits it at distance 0,
            // unlike Unity, which tests every collider type and does not report colliders that
            // contain the ray's origin.
            hit = default;
            if (ray.direction.sqrMagnitude == 0) return false;
            float best = float.MaxValue;
            foreach (BoxCollider box in Engine.ActiveObjects().SelectMany(g => g.components.OfType<BoxCollider>()))
            {
                Vector3 o = box.transform.InverseTransformPoint(ray.origin) - box.center;
                Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - box.center - o;
                Vector3 half = box.size * 0.5f;
                float tmin = 0, tmax = float.MaxValue;
                if (Slab(o.x, d.x, half.x, ref tmin, ref tmax) && Slab(o.y, d.y, half.y, ref tmin, ref tmax) &&
                    Slab(o.z, d.z, half.z, ref tmin, ref tmax) && tmin < best)
                {
                    best = tmin;
                    hit = new RaycastHit { collider = box, distance = tmin };
                }
            }
            return hit.collider != null;
        }

        static bool Slab(float o, float d, float half, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-9f) return o >= -half && o <= half;
            float t1 = (-half - o) / d, t2 = (half - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The screen the host's touch and mouse coordinates refer to.</summary>
        public static int screenWidth = 1080, screenHeight = 1920;
        public float fieldOfView { get; set; } = 60f;

        public static Camera main =>
            Engine.ActiveObjects().Where(g => g.tag == "MainCamera")
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>A perspective ray through a screen point (pixels from the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            // The ray starts at the camera's position and uses the static screen size, unlike
            // Unity, which starts it on the near clip plane and uses the camera's pixel rectangle.
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float aspect = (float)screenWidth / screenHeight;
            var local = new Vector3((2 * p.x / screenWidth - 1) * tan * aspect, (2 * p.y / screenHeight - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Animator : Behaviour
    {
        internal readonly List<string> triggers = new List<string>();
        /// <summary>
        /// Triggers are only recorded and drive no state machine, unlike Unity's Animator, which
        /// consumes them on its transitions.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
    }
}
