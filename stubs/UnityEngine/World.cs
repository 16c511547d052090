// Stand-in for the game engine (UnityEngine): UI, events, scenes, the plain navmesh, Application,
// Debug, post-processing settings, and UnityWebRequest doing real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool quitRequested;
        /// <summary>True once the game asked to quit; the host's loop ends then.</summary>
        public static bool QuitRequested => quitRequested;
        public static void Quit() => quitRequested = true;

        /// <summary>The folder named by PERSISTENT_DATA_PATH, else one under the user's home; created on use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "vr-shooter");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        static EventSystem current_;
        public static EventSystem current { get => current_ ?? Object.FindObjectOfType<EventSystem>(); set => current_ = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string, LoadSceneMode)> queued = new List<(string, LoadSceneMode)>();
        static Scene active;

        /// <summary>Fires after each load; the host builds the scene's objects here.</summary>
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => queued.Add((sceneName, mode));

        internal static void ProcessLoads()
        {
            while (queued.Count > 0)
            {
                var (name, mode) = queued[0];
                queued.RemoveAt(0);
                var scene = new Scene { name = name };
                if (mode == LoadSceneMode.Single)
                {
                    Engine.UnloadAll();
                    active = scene;
                }
                Engine.BuildScene(() => sceneLoaded?.Invoke(scene, mode));
            }
        }

        internal static void Reset()
        {
            queued.Clear();
            active = default;
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    /// <summary>The baked navmesh: walkable boxes that the host adds.</summary>
    public static class NavMesh
    {
        internal static readonly List<Bounds> boxes = new List<Bounds>();
        const float Tolerance = 0.5f;

        /// <summary>Adds a walkable box (stand-in: the baked navmesh of the scene).</summary>
        public static void AddWalkableBox(Vector3 center, Vector3 size) => boxes.Add(new Bounds(center, size));

        /// <summary>
        /// Unlike Unity, this stub ignores areaMask: it returns the closest point on any walkable
        /// box that lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 source, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (Bounds b in boxes)
            {
                Vector3 p = b.ClosestPoint(source);
                float d = Vector3.Distance(p, source);
                if (d <= maxDistance && d < best)
                {
                    best = d;
                    hit = new NavMeshHit { position = p, hit = true };
                }
            }
            return hit.hit;
        }

        internal static bool Walkable(Vector3 p) => SamplePosition(p, out _, Tolerance, -1);

        /// <summary>Straight paths: complete, partial up to the last walkable point, or invalid.</summary>
        internal static void Calculate(Vector3 from, Vector3 to, NavMeshPath path)
        {
            if (!Walkable(from))
            {
                path.corners = new Vector3[0];
                path.status = NavMeshPathStatus.PathInvalid;
                return;
            }
            if (Walkable(to))
            {
                path.corners = new[] { from, to };
                path.status = NavMeshPathStatus.PathComplete;
                return;
            }
            Vector3 last = from;
            int steps = Math.Max(1, (int)(Vector3.Distance(from, to) / 0.25f));
            for (int i = 1; i <= steps; i++)
            {
                Vector3 p = Vector3.Lerp(from, to, (float)i / steps);
                if (!Walkable(p)) break;
                last = p;
            }
            path.corners = new[] { from, last };
            path.status = NavMeshPathStatus.PathPartial;
        }
    }

    public class NavMeshAgent : Behaviour, IFrameUpdated
    {
        Vector3[] corners = new Vector3[0];
        int next;
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public float stoppingDistance { get; set; }
        public Vector3 velocity { get; private set; }
        bool hasPath => next < corners.Length;

        public Vector3 destination => corners.Length > 0 ? corners[corners.Length - 1] : transform.position;

        public float remainingDistance
        {
            get
            {
                if (!hasPath) return 0;
                float d = Vector3.Distance(transform.position, corners[next]);
                for (int i = next; i < corners.Length - 1; i++) d += Vector3.Distance(corners[i], corners[i + 1]);
                return d;
            }
        }

        public bool CalculatePath(Vector3 target, NavMeshPath path)
        {
            NavMesh.Calculate(transform.position, target, path);
            return path.status != NavMeshPathStatus.PathInvalid;
        }

        public bool SetPath(NavMeshPath path)
        {
            corners = path.corners.ToArray();
            next = corners.Length > 1 ? 1 : corners.Length;
            return corners.Length > 0;
        }

        /// <summary>
        /// Unlike Unity's agent, this one moves at a constant speed with no acceleration or
        /// turning. It ignores stoppingDistance and walks each corner in turn until the path ends.
        /// </summary>
        void IFrameUpdated.FrameUpdate()
        {
            Vector3 start = transform.position;
            if (!isStopped && hasPath && Time.deltaTime > 0)
            {
                float step = speed * Time.deltaTime;
                while (step > 0 && hasPath)
                {
                    Vector3 to = corners[next] - transform.position;
                    if (to.magnitude <= step) { transform.position = corners[next]; step -= to.magnitude; next++; }
                    else { transform.position += to.normalized * step; step = 0; }
                }
            }
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
        }
    }
}

namespace UnityEngine.PostProcessing
{
    public class VignetteModel
    {
        [Serializable]
        public struct Settings
        {
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        /// <summary>The body received; empty when nothing came.</summary>
        public byte[] data => bytes;
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler { internal byte[] bytes; }
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    /// <summary>Real HTTP through HttpClient; Send starts it and gives an operation done when it ends.</summary>
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's UnityWebRequest has no timeout by default. Here every request shares one client
        /// and is cancelled after 10 seconds, and a cancelled request is then reported as a network
        /// error.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Task task;

        readonly string url, method;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public AsyncOperation Send()
        {
            task = Run();
            return new AsyncOperation { check = () => task.IsCompleted };
        }

        async Task Run()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler?.bytes != null) request.Content = new ByteArrayContent(uploadHandler.bytes);
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                long responseCode = (long)response.StatusCode;
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (downloadHandler != null) downloadHandler.bytes = body;
                if (responseCode >= 400)
                {
                    isHttpError = true;
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        public void Dispose() { }
    }
}
