// Stand-in for the Unity engine (physics as vertical cylinders, the top-down camera, and plain holders for
// lights, renderers, particles, animators, audio and curves), written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
            { ["Default"] = 0, ["UI"] = 5, ["TilesLayer"] = 11, ["TilesBlocker"] = 29 };
        public static int GetMask(params string[] layerNames) =>
            layerNames.Aggregate(0, (m, n) => layers.TryGetValue(n, out int l) ? m | 1 << l : m);
    }

    // a vertical cylinder at transform.position + center
    public class Collider : Component
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public bool isTrigger;
        public bool enabled = true;

        internal bool Live => !destroyed && enabled && !go.asset && go.activeInHierarchy;
        internal Vector3 Base => transform.position + center;
        internal float Bottom => Base.y - height / 2f;
        internal float Top => Base.y + height / 2f;
        internal float Flat(Vector3 p) { Vector3 b = Base; return (float)Math.Sqrt((b.x - p.x) * (b.x - p.x) + (b.z - p.z) * (b.z - p.z)); }
    }

    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Each collider is tested as a vertical cylinder against the capsule's midpoint only, so a
        /// slanted capsule is treated as upright; Unity uses the real shapes.
        /// </summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            float low = Math.Min(point0.y, point1.y) - radius, high = Math.Max(point0.y, point1.y) + radius;
            Vector3 mid = (point0 + point1) / 2f;
            return colliders.Where(c => c.Live && (layerMask & 1 << c.go.layer) != 0 && c.Flat(mid) < c.radius + radius
                                        && c.Bottom <= high && c.Top >= low)
                            .OrderBy(c => c.Flat(mid)).ToArray();
        }

        // a vertical ray hits the highest cylinder top under it
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Collider best = null;
            foreach (var c in colliders)
                if (c.Live && (layerMask & 1 << c.go.layer) != 0 && c.Flat(ray.origin) < c.radius
                    && c.Top <= ray.origin.y && ray.origin.y - c.Top <= maxDistance && (best == null || c.Top > best.Top))
                    best = c;
            if (best == null) return false;
            hitInfo = new RaycastHit { collider = best, point = new Vector3(ray.origin.x, best.Top, ray.origin.z), distance = ray.origin.y - best.Top };
            return true;
        }

        // OnTriggerEnter both ways when a trigger and a non-trigger collider start to overlap
        internal static void CheckTriggers()
        {
            var live = colliders.Where(c => c.Live).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in live.Where(c => c.isTrigger))
                foreach (var o in live)
                    if (!o.isTrigger && !ReferenceEquals(o.go, t.go) && t.Flat(o.Base) < t.radius + o.radius && t.Bottom <= o.Top && t.Top >= o.Bottom)
                        now.Add((t, o));
            foreach (var (t, o) in now)
                if (!touching.Contains((t, o)))
                {
                    Send(t.go, o);
                    Send(o.go, t);
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send(GameObject g, Collider other)
        {
            foreach (var mb in g.comps.OfType<MonoBehaviour>().ToArray())
                if (mb.awoken && !mb.destroyed) EngineHost.Call(mb, "OnTriggerEnter", other);
        }
    }

    // fixed top-down mapping: 40 px a world unit, screen centre = world x 0, z 0, screen up = world +z
    public sealed class Camera : Behaviour
    {
        const float PixelsPerUnit = 40f;

        /// <summary>
        /// Takes the first enabled camera in object order and ignores the MainCamera tag that
        /// Unity's Camera.main requires.
        /// </summary>
        public static Camera main =>
            EngineHost.all.Where(g => !g.destroyed && !g.asset && g.activeInHierarchy)
                          .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Ray ScreenPointToRay(Vector3 pos) =>
            new Ray(new Vector3((pos.x - Screen.width / 2f) / PixelsPerUnit, 1000f, (pos.y - Screen.height / 2f) / PixelsPerUnit), new Vector3(0, -1, 0));

        public Vector3 WorldToScreenPoint(Vector3 position) =>
            new Vector3(position.x * PixelsPerUnit + Screen.width / 2f, position.z * PixelsPerUnit + Screen.height / 2f, 0);
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool forceRenderingOff;
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] internal Vector3[] positions = new Vector3[2];
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public enum ParticleSystemShapeType { Sphere = 0, Box = 5 }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] internal ParticleSystemShapeType shapeType;
        [SerializeField] internal Vector3 shapeScale = Vector3.one;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public ShapeModule shape => new ShapeModule { ps = this };

        // writes through to its system, as Unity's module structs
        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public ParticleSystemShapeType shapeType { get => ps.shapeType; set => ps.shapeType = value; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class Sprite : Object { }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // linear between keys; the identity when there are none
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return time;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
