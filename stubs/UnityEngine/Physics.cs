// Stand-in for the Unity engine's physics, small and plain: sphere, box and capsule colliders as
// spheres and axis-aligned boxes, a Rigidbody that moves by its velocity, trigger and collision
// messages for overlapping pairs, and Raycast, SphereCast and OverlapSphere by layer mask. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    [Flags]
    public enum RigidbodyConstraints
    {
        /// <summary>
        /// Only position flags are defined here. Unity's enum also has rotation flags, starting at
        /// FreezeRotationX = 16.
        /// </summary>
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;
        /// <summary>
        /// Changes velocity at once, even on a kinematic body. Unity applies forces during the next
        /// physics step and ignores them on kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
            float m = mode == ForceMode.Force || mode == ForceMode.Impulse ? Math.Max(mass, 1e-4f) : 1f;
            velocity += force * dt / m;
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool mEnabled = true;
        public bool isTrigger;
        public Vector3 center;
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal abstract bool IsSphere { get; }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal abstract Vector3 Extents { get; }
        internal float Radius { get { return Extents.x; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override bool IsSphere { get { return true; } }
        internal override Vector3 Extents { get { Vector3 s = transform.lossyScale; float r = radius * Mathf.Max(Math.Abs(s.x), Mathf.Max(Math.Abs(s.y), Math.Abs(s.z))); return new Vector3(r, r, r); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override bool IsSphere { get { return false; } }
        /// <summary>
        /// Gives a box on the world axes from size and lossy scale, so the transform's rotation is
        /// ignored. Unity's box turns with its transform.
        /// </summary>
        internal override Vector3 Extents { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override bool IsSphere { get { return false; } }
        /// <summary>
        /// Treated as a box whose long half-extent is half the height, but never less than the
        /// radius. Unity's capsule has rounded ends.
        /// </summary>
        internal override Vector3 Extents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                var e = new Vector3(radius * Math.Abs(s.x), radius * Math.Abs(s.y), radius * Math.Abs(s.z));
                float h = Math.Max(height / 2, radius);
                if (direction == 0) e.x = h * Math.Abs(s.x); else if (direction == 1) e.y = h * Math.Abs(s.y); else e.z = h * Math.Abs(s.z);
                return e;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector3 relativeVelocity;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> sTouching = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> sIgnored = new HashSet<(Collider, Collider)>();

        internal static void Reset() { sTouching.Clear(); sIgnored.Clear(); }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) { sIgnored.Add((a, b)); sIgnored.Add((b, a)); }
            else { sIgnored.Remove((a, b)); sIgnored.Remove((b, a)); }
        }

        static IEnumerable<Collider> Colliders()
        {
            return Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
        }

        /// <summary>One physics step: bodies move by their velocity, then overlapping pairs get
        /// their trigger or collision messages.</summary>
        internal static void Simulate(List<GameObject> active)
        {
            // Neither gravity, mass nor angularVelocity moves a body here. Unity adds gravity to
            // each non-kinematic body with useGravity set.
            foreach (Rigidbody rb in active.SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
            {
                if (rb.isKinematic || !rb) continue;
                Vector3 v = rb.velocity;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                rb.transform.position += v * Time.fixedDeltaTime;
            }
            var cols = active.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || sIgnored.Contains((a, b))) continue;
                    if (!a.attachedRigidbody && !b.attachedRigidbody) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            // Overlapping pairs only get messages, and nothing pushes them apart. Unity's solver
            // separates non-trigger pairs.
            foreach (var p in now)
            {
                bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
                if (!sTouching.Contains(p))
                {
                    if (trigger) { Tell(p.Item1, "OnTriggerEnter", p.Item2); Tell(p.Item2, "OnTriggerEnter", p.Item1); }
                    else { Tell(p.Item1, "OnCollisionEnter", Hit(p.Item1, p.Item2)); Tell(p.Item2, "OnCollisionEnter", Hit(p.Item2, p.Item1)); }
                }
                else if (trigger) { Tell(p.Item1, "OnTriggerStay", p.Item2); Tell(p.Item2, "OnTriggerStay", p.Item1); }
            }
            foreach (var p in sTouching.Where(p => !now.Contains(p)).ToList())
            {
                bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
                string m = trigger ? "OnTriggerExit" : "OnCollisionExit";
                if (p.Item1 && p.Item2)
                {
                    Tell(p.Item1, m, trigger ? p.Item2 : Hit(p.Item1, p.Item2));
                    Tell(p.Item2, m, trigger ? p.Item1 : Hit(p.Item2, p.Item1));
                }
            }
            sTouching = now;
        }

        static void Tell(Collider c, string message, object arg)
        {
            if (!c || !c.gameObject.activeInHierarchy) return;
            // Disabled behaviours get nothing here. Unity sends trigger and collision messages to
            // disabled MonoBehaviours too.
            foreach (var b in c.GetComponents<MonoBehaviour>()) if (b.isActiveAndEnabled) Engine.Send(b, message, new[] { arg });
        }

        static Collision Hit(Collider self, Collider other)
        {
            Vector3 n = (self.WorldCenter - other.WorldCenter).normalized;
            Vector3 point = Closest(other, self.WorldCenter);
            Rigidbody ra = self.attachedRigidbody, rb = other.attachedRigidbody;
            return new Collision
            {
                collider = other,
                contacts = new[] { new ContactPoint { point = point, normal = n, thisCollider = self, otherCollider = other } },
                relativeVelocity = (ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero),
            };
        }

        static Vector3 Closest(Collider c, Vector3 p)
        {
            Vector3 ctr = c.WorldCenter, e = c.Extents;
            if (c.IsSphere) { Vector3 d = p - ctr; return d.magnitude <= e.x ? p : ctr + d.normalized * e.x; }
            return new Vector3(Mathf.Clamp(p.x, ctr.x - e.x, ctr.x + e.x), Mathf.Clamp(p.y, ctr.y - e.y, ctr.y + e.y), Mathf.Clamp(p.z, ctr.z - e.z, ctr.z + e.z));
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a.IsSphere) return (Closest(b, a.WorldCenter) - a.WorldCenter).magnitude <= a.Radius;
            if (b.IsSphere) return (Closest(a, b.WorldCenter) - b.WorldCenter).magnitude <= b.Radius;
            Vector3 d = a.WorldCenter - b.WorldCenter, e = a.Extents + b.Extents;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        static bool Accepts(Collider c, int mask, QueryTriggerInteraction q)
        {
            return (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);
        }

        /// <summary>Where a ray, thickened by a radius, first meets a collider; as in Unity, not one
        /// that it starts inside.</summary>
        static bool Cast(Collider c, Vector3 o, Vector3 dir, float radius, out float t, out Vector3 normal)
        {
            Vector3 ctr = c.WorldCenter, e = c.Extents;
            normal = -dir; t = 0;
            if (c.IsSphere)
            {
                float r = e.x + radius;
                Vector3 m = o - ctr;
                float b = Vector3.Dot(m, dir), cc = m.sqrMagnitude - r * r;
                if (cc <= 0 || b > 0) return false;
                float disc = b * b - cc;
                if (disc < 0) return false;
                t = Math.Max(0, -b - (float)Math.Sqrt(disc));
                normal = (o + dir * t - ctr).normalized;
                return true;
            }
            e += new Vector3(radius, radius, radius);
            float tmin = 0, tmax = float.MaxValue;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                float lo = (i == 0 ? ctr.x : i == 1 ? ctr.y : ctr.z) - (i == 0 ? e.x : i == 1 ? e.y : e.z);
                float hi = lo + 2 * (i == 0 ? e.x : i == 1 ? e.y : e.z);
                if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float s = -1;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0) return false;
            t = tmin;
            if (axis >= 0) normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            return true;
        }

        static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if (!Accepts(c, mask, q)) continue;
                if (Cast(c, origin, dir, radius, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, normal = n, point = origin + dir * t - n * radius });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = CastAll(origin, direction, 0, maxDistance, layerMask, q);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = CastAll(origin, direction, radius, maxDistance, layerMask, q);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, q);
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders().Where(c => Accepts(c, layerMask, q) && (Closest(c, position) - position).magnitude <= radius).ToArray();
        }
    }
}
