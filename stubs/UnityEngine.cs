// Stand-in for the Unity engine: only the members the game's scripts call, plus the player loop
// that example/ drives one frame at a time. No rendering, physics or audio output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Unlike Unity, only this object's components are copied, not its children; private fields
        /// are copied too, and the clone keeps the original's parent and ignores the rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name, false);
            var map = new Dictionary<object, object> { [original] = clone, [original.transform] = clone.transform };
            var pairs = original.components.Skip(1).Select(c => (c, copy: clone.AddComponent(c.GetType(), false))).ToList();
            foreach (var (c, copy) in pairs)
                map[c] = copy;
            // Copies the scripts' and parts' own fields; references to the original's parts point at the clone's.
            foreach (var (c, copy) in pairs)
                for (var type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = f.GetValue(c);
                        f.SetValue(copy, value != null && map.TryGetValue(value, out var own) ? own : value);
                    }
            clone.transform.position = position;
            clone.transform.SetParent(original.transform.parent);
            clone.SetActive(original.activeSelf);
            return clone;
        }

        /// <summary>
        /// Takes effect at once, where Unity destroys at the end of the frame; children go with the
        /// object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null || go.destroyed)
                return;
            go.destroyed = true;
            foreach (var child in go.transform.children.ToList())
                Destroy(child.gameObject);
            go.transform.SetParent(null);
            PlayerLoop.objects.Remove(go);
            PlayerLoop.StopInactive();
        }

        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        public bool activeSelf { get; private set; }
        public Transform transform { get; }

        public GameObject(string name, bool active = true)
        {
            this.name = name;
            activeSelf = active;
            transform = (Transform)AddComponent(typeof(Transform), false);
            PlayerLoop.objects.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

        internal Component AddComponent(System.Type type, bool wake)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (wake && activeInHierarchy)
                PlayerLoop.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// An object that becomes active wakes its components and those of its children; one that
        /// goes inactive stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            WakeAll();
            if (!value)
                PlayerLoop.StopInactive();
        }

        void WakeAll()
        {
            if (!activeInHierarchy)
                return;
            foreach (var c in components.ToList())
                PlayerLoop.Wake(c);
            foreach (var child in transform.children.ToList())
                child.gameObject.WakeAll();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field with no link to the parent: moving a parent leaves its children where they
        /// are, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the routine up to its first yield; the player loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => Run(routine, null);

        /// <summary>Starts the named coroutine method; StopCoroutine with that name stops it.</summary>
        public void StartCoroutine(string methodName) => Run((IEnumerator)PlayerLoop.Call(this, methodName), methodName);

        void Run(IEnumerator routine, string name)
        {
            var c = new PlayerLoop.Coroutine { owner = this, routine = routine, name = name };
            PlayerLoop.coroutines.Add(c);
            PlayerLoop.Step(c);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);
        }
    }

    /// <summary>The host's part of the engine: awakes, starts, frames and coroutines.</summary>
    public static class PlayerLoop
    {
        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string name;
            public int frame;
            public float resumeAt;
            public WWW www;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, Action action)> callbacks = new List<(float, Action)>();
        static int frameCount;

        /// <summary>Calls the action on the first frame that many seconds from now, as a service's answer would come.</summary>
        internal static void After(float seconds, Action action) => callbacks.Add((Time.time + seconds, action));

        /// <summary>Throws the scene away, as loading a new one in a new process would.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            callbacks.Clear();
            Time.time = 0;
        }

        internal static object Call(MonoBehaviour b, string method)
        {
            return b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void StopInactive() => coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);

        internal static void Step(Coroutine c)
        {
            c.frame = frameCount;
            if (!c.routine.MoveNext())
            {
                coroutines.Remove(c);
                return;
            }
            var wait = c.routine.Current;
            // Only WaitForSeconds and WWW make a coroutine wait; any other yielded value, a nested
            // IEnumerator included, resumes it next frame, whereas Unity first runs a yielded
            // IEnumerator to its end.
            c.resumeAt = wait is WaitForSeconds w ? Time.time + w.seconds : 0;
            c.www = wait as WWW;
        }

        /// <summary>Runs one frame of the given length: pending Start calls, the services' answers, then the coroutines that are due.</summary>
        public static void RunFrame(float deltaTime)
        {
            // A frame here calls no Update, LateUpdate, FixedUpdate, OnEnable or OnDisable; Unity
            // calls Update on every active, enabled script each frame.
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()))
                if (b.awoken && !b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (var callback in callbacks.Where(c => Time.time >= c.at).ToList())
            {
                callbacks.Remove(callback);
                callback.action();
            }
            foreach (var c in coroutines.ToList())
            {
                if (coroutines.Contains(c) && c.frame != frameCount && Time.time >= c.resumeAt && (c.www == null || c.www.isDone))
                    Step(c);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(SqrMagnitude(this));
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
        public static float SqrMagnitude(Vector3 v) => v.x * v.x + v.y * v.y + v.z * v.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        /// <summary>
        /// The all-zero default here, where Unity's identity is (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>The upper bound is excluded; min comes back when max is not above it.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public class Gyroscope { public bool enabled; }

    public struct Touch { public Vector2 position; }

    public static class Input
    {
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static bool multiTouchEnabled;
        /// <summary>Set by the host: where the finger is, in screen pixels.</summary>
        public static Vector2 touchPosition;
        /// <summary>
        /// Any index gives the one host touch; Unity throws for an index at or past touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { position = touchPosition };
    }

    public static class QualitySettings { public static int vSyncCount; }

    /// <summary>An orthographic camera at the origin.</summary>
    public class Camera : Component
    {
        public int pixelWidth, pixelHeight;
        public float orthographicSize = 5;
        /// <summary>
        /// The first active camera, where Unity picks the camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        /// <summary>
        /// Ignores p.z and the camera's position, so screen centre always maps to world origin,
        /// unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var unitsPerPixel = 2 * orthographicSize / pixelHeight;
            return new Vector3((p.x - pixelWidth / 2f) * unitsPerPixel, (p.y - pixelHeight / 2f) * unitsPerPixel, 0);
        }
    }

    /// <summary>Integer preferences kept as key=value lines in the file that PLAYERPREFS_FILE names.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, int> values;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, int> Values()
        {
            if (loadedFrom != Path)
            {
                loadedFrom = Path;
                values = File.Exists(Path) ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1], CultureInfo.InvariantCulture)) : new Dictionary<string, int>();
            }
            return values;
        }

        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static int GetInt(string key) => Values().TryGetValue(key, out var v) ? v : 0;

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            // The whole file is rewritten on every SetInt, where Unity writes to disk on Save or
            // on quitting.
            File.WriteAllLines(Path, values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }
    }

    public class TextAsset : Object { public string text; }

    public static class Resources
    {
        /// <summary>Loads a text asset from the Resources folder beside the program.</summary>
        public static Object Load(string path, System.Type systemTypeInstance)
        {
            var dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public enum SystemLanguage { English, Turkish, Unknown }

    public static class Application
    {
        public static bool isEditor => false;

        /// <summary>
        /// Only English and Turkish are told apart here; every other language is Unknown, though
        /// Unity's enum names many more.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch { "tr" => SystemLanguage.Turkish, "en" => SystemLanguage.English, _ => SystemLanguage.Unknown };

        /// <summary>
        /// Only logs; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A real HTTP GET. WWW_BASE_URL, when set, replaces the address's scheme and host.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> request;

        public WWW(string url)
        {
            var baseUrl = Environment.GetEnvironmentVariable("WWW_BASE_URL");
            if (!string.IsNullOrEmpty(baseUrl))
                url = baseUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
            request = Get(url);
        }

        static async Task<string> Get(string url)
        {
            try
            {
                using var response = await client.GetAsync(url);
                return response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public bool isDone => request.IsCompleted;
        public string error => request.Result;

        /// <summary>Nothing is held once the request has finished.</summary>
        public void Dispose() { }
    }

    public class HideInInspector : Attribute { }

    public class AudioClip : Object { }
    public class Sprite : Object { }

    public class AudioSource : Component
    {
        /// <summary>
        /// Only logs the clip's name; nothing is played.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip?.name);
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Color color;
    }

    public class MeshRenderer : Component { public bool enabled = true; }
    public class Collider2D : Component { public bool enabled = true; }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Image : Component
    {
        public Color color;
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Logs the event instead of sending it.
            Debug.Log("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace TMPro
{
    // Stand-in for TextMeshPro: text components that only hold their text.
    public class TMP_Text : UnityEngine.Component { public string text; }
    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}
