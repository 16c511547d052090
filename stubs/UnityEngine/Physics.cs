// Stand-in for the game engine (UnityEngine): plain physics. Colliders with their shapes, raycasts
// that hit those shapes, bodies that move by their velocity and stop on contact, trigger and
// collision messages, layers and masks. No solver: no joint or contact forces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore }
    public enum ForceMode { Impulse }
    public enum CollisionDetectionMode { Discrete, ContinuousDynamic }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) => origin + direction * d;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        internal float distance;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    internal struct Bounds
    {
        public Vector3 min, max;
        public Bounds(Vector3 center, Vector3 size) { min = center - size / 2; max = center + size / 2; }
        public Vector3 center => (min + max) / 2;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
    }

    public struct LayerMask
    {
        internal static readonly Dictionary<int, string> names = new Dictionary<int, string>
        { [0] = "Default", [1] = "TransparentFX", [2] = "Ignore Raycast", [4] = "Water", [5] = "UI" };
        internal int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => names.Where(kv => kv.Value == name).Select(kv => kv.Key).DefaultIfEmpty(-1).First();
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    public abstract class Collider : Component
    {
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        internal Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        internal bool Live => enabledFlag && !destroyed && gameObject.activeInHierarchy;

        internal abstract Bounds LocalBounds { get; }
        /// <summary>Ray in local space (direction not normalised); returns the ray parameter or -1.</summary>
        internal abstract float LocalRay(Vector3 o, Vector3 d, out Vector3 normal);

        internal Bounds bounds
        {
            get
            {
                Bounds l = LocalBounds;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = new Vector3((i & 1) == 0 ? l.min.x : l.max.x, (i & 2) == 0 ? l.min.y : l.max.y, (i & 4) == 0 ? l.min.z : l.max.z);
                    Vector3 w = transform.TransformPoint(c);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds { min = min, max = max };
            }
        }

        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformVector(ray.direction);
            float t = LocalRay(o, d, out Vector3 n);
            if (t < 0 || t > maxDistance) return false;
            hit = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = this, normal = (transform.rotation * n).normalized };
            return true;
        }

        internal static float Sphere(Vector3 o, Vector3 d, Vector3 c, float r, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 m = o - c;
            float a = Vector3.Dot(d, d), b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            // A ray that starts inside a shape does not hit it.
            if (cc <= 0) return -1;
            float disc = b * b - a * cc;
            if (disc < 0 || b > 0) return -1;
            float t = (-b - Mathf.Sqrt(disc)) / a;
            normal = (o + d * t - c).normalized;
            return t;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2);
        internal override float LocalRay(Vector3 o, Vector3 d, out Vector3 normal) => Sphere(o, d, center, radius, out normal);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
        internal override float LocalRay(Vector3 o, Vector3 d, out Vector3 normal)
        {
            Bounds b = LocalBounds;
            float tmin = 0, tmax = float.MaxValue;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) return -1;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                float sign = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1; }
                if (t1 > tmin) { tmin = t1; normal = Vector3.zero; normal[i] = sign; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin > 0 ? tmin : -1;
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;
        float Half => Math.Max(0, height / 2 - radius);
        internal override Bounds LocalBounds => new Bounds(center, Axis(new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2)));

        /// <summary>Swaps y with the capsule's axis (its own inverse).</summary>
        Vector3 Axis(Vector3 v)
        {
            if (direction != 1) (v[direction], v.y) = (v.y, v[direction]);
            return v;
        }

        internal override float LocalRay(Vector3 o, Vector3 d, out Vector3 normal)
        {
            float t = AlongY(center + Axis(o - center), Axis(d), out normal);
            normal = Axis(normal);
            return t;
        }

        float AlongY(Vector3 o, Vector3 d, out Vector3 normal)
        {
            // The two end spheres, then the side of the cylinder between them.
            float best = -1;
            normal = Vector3.zero;
            Vector3 m = o - center;
            if (new Vector3(m.x, Mathf.Clamp(m.y, -Half, Half) - m.y, m.z).sqrMagnitude <= radius * radius) return -1;
            foreach (float end in new[] { -Half, Half })
            {
                float t = Sphere(o, d, center + new Vector3(0, end, 0), radius, out Vector3 n);
                if (t >= 0 && (best < 0 || t < best)) { best = t; normal = n; }
            }
            float a = d.x * d.x + d.z * d.z, b = m.x * d.x + m.z * d.z, c = m.x * m.x + m.z * m.z - radius * radius;
            if (a > 1e-9f && b * b - a * c >= 0)
            {
                float t = (-b - Mathf.Sqrt(b * b - a * c)) / a;
                float y = m.y + d.y * t;
                if (t >= 0 && Math.Abs(y) <= Half && (best < 0 || t < best))
                {
                    best = t;
                    normal = new Vector3(m.x + d.x * t, 0, m.z + d.z * t).normalized;
                }
            }
            return best;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        internal Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        /// <summary>
        /// The mode is ignored and the change goes into velocity even on a kinematic body; Unity
        /// applies no force to kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;

        /// <summary>
        /// The torque is divided by mass here, unlike Unity, which scales it by the body's inertia
        /// tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque / mass;

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        /// <summary>How long the body has stayed nearly still while dynamic.</summary>
        internal float still;
        /// <summary>
        /// A body counts as sleeping after half a second of near stillness in this stub; Unity
        /// decides sleep by a mass-normalised energy threshold.
        /// </summary>
        public bool IsSleeping() => !isKinematic && still >= 0.5f;

        internal IEnumerable<Collider> Colliders() =>
            gameObject.GetComponentsInChildren<Collider>().Where(c => c.Live && c.attachedRigidbody == this);
    }

    public class CharacterJoint : Component
    {
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
        public Vector3 impulse { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~4;
        /// <summary>
        /// Gravity is fixed here, unlike Unity's Physics.gravity, which can be set.
        /// </summary>
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> All() =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.Live);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in All())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // With UseGlobal, triggers are always hit here; in Unity this follows
                // Physics.queriesHitTriggers, which is true by default.
                if (c.isTrigger && q == QueryTriggerInteraction.Ignore) continue;
                if (c.Raycast(ray, maxDistance, out RaycastHit h)) hits.Add(h);
            }
            // Hits are sorted nearest first here, while Unity's RaycastAll returns them in no set
            // order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, q);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask, q);

        /// <summary>One physics step: bodies move, then overlaps send trigger and collision messages.</summary>
        internal static void Step(float dt)
        {
            if (dt <= 0) return;
            var bodies = Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic || rb.destroyed) { rb.still = 0; continue; }
                if (rb.useGravity) rb.velocity += gravity * dt;
                // Velocity is cleared only when all three position axes are frozen, and any
                // rotation flag stops all rotation below; Unity freezes each axis on its own.
                if ((rb.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition) rb.velocity = Vector3.zero;
                if ((rb.constraints & RigidbodyConstraints.FreezeRotation) == 0 && rb.angularVelocity != Vector3.zero)
                    rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * Mathf.Rad2Deg * dt) * rb.transform.rotation;
                Move(rb, rb.velocity * dt);
                rb.still = rb.velocity.sqrMagnitude < 0.005f && rb.angularVelocity.sqrMagnitude < 0.005f ? rb.still + dt : 0;
            }

            var live = All().ToArray();
            var bounds = live.Select(c => c.bounds).ToArray();
            var owners = live.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    // A trigger pair fires here even when neither collider has a Rigidbody, and
                    // overlap is tested on world-space boxes rather than the shapes; Unity needs a
                    // Rigidbody on one side.
                    if (!(a.isTrigger || b.isTrigger)) continue;
                    if (owners[i] != null && owners[i] == owners[j]) continue;
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    now.Add((a, b));
                    string msg = contacts.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                    Notify(a, msg, b);
                    Notify(b, msg, a);
                }
            // Pairs involving triggers are dropped without any OnTriggerExit message, which Unity
            // would send when the overlap ends.
            contacts.RemoveWhere(p => p.Item1.isTrigger || p.Item2.isTrigger || p.Item1.destroyed || p.Item2.destroyed);
            contacts.UnionWith(now);
        }

        static void Notify(Collider c, string message, object arg)
        {
            if (c.destroyed) return;
            Engine.Send(c.gameObject, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) Engine.Send(rb.gameObject, message, arg);
        }

        static void Touch(Rigidbody rb, Collider m, Collider o)
        {
            Vector3 point = o.bounds.ClosestPoint(m.bounds.center);
            Vector3 v = rb.velocity;
            // Only OnCollisionEnter is sent, never Stay or Exit as in Unity, and impulse is just
            // the body's velocity times mass rather than the contact impulse Unity solves for.
            Notify(o, "OnCollisionEnter", new Collision { collider = m, impulse = v * rb.mass, contacts = new[] { new ContactPoint { point = point } } });
            Notify(m, "OnCollisionEnter", new Collision { collider = o, impulse = -v * rb.mass, contacts = new[] { new ContactPoint { point = point } } });
        }

        /// <summary>Whether a box moved from a to b goes further into o, along the axis where a overlaps o least.</summary>
        static bool Deeper(Bounds a, Bounds b, Bounds o)
        {
            float Overlap(Bounds x, int k) => Math.Min(x.max[k], o.max[k]) - Math.Max(x.min[k], o.min[k]);
            int axis = 0;
            for (int k = 1; k < 3; k++)
                if (Overlap(a, k) < Overlap(a, axis)) axis = k;
            return Overlap(b, axis) > Overlap(a, axis) + 1e-5f;
        }

        /// <summary>Moves a body in small steps; on meeting a solid collider it stops there.</summary>
        static void Move(Rigidbody rb, Vector3 delta)
        {
            var mine = rb.detectCollisions ? rb.Colliders().Where(c => !c.isTrigger).ToArray() : new Collider[0];
            var others = All().Where(c => !c.isTrigger && c.attachedRigidbody != rb).ToArray();
            var touching = others.Where(o => mine.Any(m => m.bounds.Intersects(o.bounds))).ToArray();
            // Something that came into the body since the last step (the body was moved) touches it now.
            foreach (Collider m in mine)
                foreach (Collider o in touching)
                    if (m.bounds.Intersects(o.bounds) && contacts.Add((m, o))) Touch(rb, m, o);
            int steps = Math.Max(1, (int)Math.Ceiling(delta.magnitude / 0.1f));
            for (int s = 0; s < steps; s++)
            {
                Vector3 before = rb.transform.position;
                Bounds[] start = mine.Select(m => m.bounds).ToArray();
                rb.transform.position = before + delta / steps;
                for (int i = 0; i < mine.Length; i++)
                {
                    Collider m = mine[i];
                    Bounds now = m.bounds;
                    foreach (Collider o in others)
                    {
                        Bounds other = o.bounds;
                        if (!now.Intersects(other)) continue;
                        // A collider already touched only stops a step that goes further into it.
                        if (touching.Contains(o) && !Deeper(start[i], now, other)) continue;
                        rb.transform.position = before;
                        if (contacts.Add((m, o))) Touch(rb, m, o);
                        rb.velocity = Vector3.zero;
                        rb.angularVelocity = Vector3.zero;
                        return;
                    }
                }
            }
            contacts.RemoveWhere(p => Array.IndexOf(mine, p.Item1) >= 0 && !p.Item1.bounds.Intersects(p.Item2.bounds));
        }
    }
}
