// Stand-in for the Unity engine: UI graphics and controls, the event system, scene loading and web
// requests.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public sealed class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public sealed class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public sealed class Slider : Behaviour
    {
        [SerializeField] float m_Value;
        public float value { get => m_Value; set => m_Value = value; }
    }

    /// <summary>Its image is the Image on the same object.</summary>
    public sealed class Button : Behaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image => GetComponent<Image>();
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>No pointer is ever over the UI: touches reach the game.</summary>
    public sealed class EventSystem : Behaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>At the end of the frame every object not kept by DontDestroyOnLoad is destroyed and the
    /// host builds the scene.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = new AsyncOperation { sceneIndex = sceneBuildIndex };

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            return Engine.pendingScene;
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>A real HTTP GET through System.Net.Http, through the proxy that http_proxy names. A device
    /// with no network fails at once. Dispose releases the HTTP client.</summary>
    public sealed class UnityWebRequest : IDisposable
    {
        readonly string url;
        HttpClient client;
        Task<HttpResponseMessage> task;
        string body;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }

        public AsyncOperation Send()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Finish(null, "Cannot resolve destination host");
                return new AsyncOperation { isDone = true };
            }
            var proxy = Environment.GetEnvironmentVariable("http_proxy");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
            client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
            task = client.GetAsync(url);
            return new WebOperation(this);
        }

        /// <summary>The request ends by the next frame: the frame waits for the answer.</summary>
        bool Complete()
        {
            if (task == null) return true;
            try
            {
                var response = task.GetAwaiter().GetResult();
                body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                Finish(body, (int)response.StatusCode < 400 ? null : "HTTP/1.1 " + (int)response.StatusCode);
            }
            catch (Exception e) { Finish(null, e.Message); }
            task = null;
            return true;
        }

        void Finish(string text, string err)
        {
            error = err;
            downloadHandler = new DownloadHandler(text ?? "");
        }

        public void Dispose() => client?.Dispose();

        sealed class WebOperation : AsyncOperation
        {
            readonly UnityWebRequest request;
            readonly int frame = Time.frameCount;
            public WebOperation(UnityWebRequest request) { this.request = request; }
            public override bool isDone { get => Time.frameCount > frame && request.Complete(); internal set { } }
        }
    }

    public sealed class DownloadHandler
    {
        internal DownloadHandler(string text) { this.text = text; }
        public string text { get; }
    }
}
