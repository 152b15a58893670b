// Stand-in for the Unity engine: camera, renderers, assets, animation, particles and plain physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking along its forward axis.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5;

        public static Camera main => FindObjectOfType<Camera>();
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((position.x / Screen.width - .5f) * 2 * orthographicSize * aspect,
                (position.y / Screen.height - .5f) * 2 * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
    }

    public class Material : Object
    {
        [SerializeField] Vector2 m_MainTextureScale = Vector2.one;

        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; m_MainTextureScale = source.m_MainTextureScale; }
        public Vector2 mainTextureScale { get => m_MainTextureScale; set => m_MainTextureScale = value; }
    }

    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;

        /// <summary>Like the engine, the renderer's materials are copied for it on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) { m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray(); instanced = true; }
                return m_Materials.ToArray();
            }
            set { m_Materials = value.ToArray(); instanced = true; }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set { var m = materials; if (m.Length == 0) m = new Material[1]; m[0] = value; m_Materials = m; }
        }

        /// <summary>A unit mesh scaled by the transform.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Sprite m_Sprite;
        public Color color { get => m_Color; set => m_Color = value; }
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluated linearly between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.LerpUnclamped(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>Keeps its parameters and reads them back; there are no clips to play.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;
    }

    /// <summary>Plays for its duration of game time; nothing is drawn.</summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 1;
        [SerializeField] Color m_StartColor = Color.white;
        float stopTime = -1;

        public bool isPlaying => Time.time < stopTime;
        public void Play() => stopTime = Time.time + m_Duration;
        public void Stop() => stopTime = -1;
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get => system.m_StartColor; set => system.m_StartColor = value; }
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
    }

    /// <summary>A box of the transform's size, or a mesh.</summary>
    public class Collider : Component
    {
        [SerializeField] bool m_IsTrigger;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public sealed class BoxCollider : Collider { }

    public sealed class MeshCollider : Collider
    {
        [SerializeField] Mesh m_SharedMesh;
        public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

        /// <summary>Nearest hit on a mesh collider's triangles, with the hit's texture coordinate.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var mc in Colliders().OfType<MeshCollider>().Where(m => m.sharedMesh != null))
            {
                var mesh = mc.sharedMesh;
                var v = mesh.vertices.Select(p => mc.transform.TransformPoint(p)).ToArray();
                for (int i = 0; i + 2 < mesh.triangles.Length; i += 3)
                {
                    int a = mesh.triangles[i], b = mesh.triangles[i + 1], c = mesh.triangles[i + 2];
                    if (!Intersect(ray, v[a], v[b], v[c], out float t, out float u, out float w) || t > best) continue;
                    best = t;
                    var uv = mesh.uv[a] * (1 - u - w) + mesh.uv[b] * u + mesh.uv[c] * w;
                    hitInfo = new RaycastHit { collider = mc, distance = t, point = ray.GetPoint(t), textureCoord = uv };
                }
            }
            return hitInfo.collider != null;
        }

        static bool Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float t, out float u, out float w)
        {
            t = u = w = 0;
            Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-7f) return false;
            Vector3 s = ray.origin - a, q = Vector3.Cross(s, e1);
            u = Vector3.Dot(s, p) / det;
            w = Vector3.Dot(ray.direction, q) / det;
            t = Vector3.Dot(e2, q) / det;
            return u >= 0 && w >= 0 && u + w <= 1 && t >= 0;
        }

        static IEnumerable<Collider> Colliders() =>
            Engine.live.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Collider>()).Where(c => !c.destroyed);

        /// <summary>OnTriggerEnter, to both sides, when a collider starts to overlap a trigger.</summary>
        internal static void CheckTriggers()
        {
            var all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in all.Where(c => c.isTrigger))
                foreach (var other in all)
                    if (other != trigger && other.gameObject != trigger.gameObject && trigger.bounds.Intersects(other.bounds))
                    {
                        now.Add((trigger, other));
                        if (overlapping.Contains((trigger, other))) continue;
                        foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, "OnTriggerEnter", other);
                        foreach (var b in other.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, "OnTriggerEnter", trigger);
                    }
            overlapping.Clear();
            overlapping.UnionWith(now);
        }
    }
}
