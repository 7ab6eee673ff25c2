// Stand-in for the Unity engine's physics: the colliders' world bounds are boxes (their shape's
// size, scale and rotation); ray, sphere-cast and overlap tests hit the enabled colliders of active
// objects on the layers asked for; a trigger collider's object and the object it overlaps (or passed
// through since the last frame) get OnTriggerEnter/Stay/Exit each frame; a character controller moves by its motion and stands on the
// colliders below it. No forces, no rigid body motion.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }

    public class Collider : Component
    {
        private static readonly List<Collider> s_Colliders = new List<Collider>();

        public Collider()
        {
            lock (s_Colliders) s_Colliders.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The box that the shape fills in the world.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 half = shapeSize * 0.5f;
                Vector3 x = Abs(t.TransformVector(new Vector3(half.x, 0f, 0f)));
                Vector3 y = Abs(t.TransformVector(new Vector3(0f, half.y, 0f)));
                Vector3 z = Abs(t.TransformVector(new Vector3(0f, 0f, half.z)));
                return new Bounds(t.TransformPoint(shapeCenter), (x + y + z) * 2f);
            }
        }

        internal virtual Vector3 shapeCenter { get { return Vector3.zero; } }
        internal virtual Vector3 shapeSize { get { return Vector3.zero; } }

        private static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        /// <summary>The enabled colliders of active objects in the scenes.</summary>
        internal static List<Collider> Live()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Engine.Undestroyed(s_Colliders))
            {
                if (c.enabled && !c.m_GameObject.m_IsAsset && c.m_GameObject.activeInHierarchy) live.Add(c);
            }
            return live;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 shapeCenter { get { return center; } }
        internal override Vector3 shapeSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 shapeCenter { get { return center; } }
        internal override Vector3 shapeSize { get { return Vector3.one * (radius * 2f); } }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool detectCollisions { get; set; } = true;
        public bool isGrounded { get; private set; }

        internal override Vector3 shapeCenter { get { return center; } }
        internal override Vector3 shapeSize { get { return new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f); } }

        /// <summary>Moves by the motion; going down, it stops on the top of the first solid collider
        /// below it (not another character).</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 from = transform.position;
            Vector3 to = from + motion;
            CollisionFlags flags = CollisionFlags.None;
            if (enabled && motion.y <= 0f)
            {
                float ground;
                if (Physics.GroundBelow(to, from.y, gameObject, out ground) && to.y <= ground)
                {
                    to.y = ground;
                    flags = CollisionFlags.Below;
                }
            }
            isGrounded = flags == CollisionFlags.Below;
            transform.position = to;
            return flags;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // The trigger contacts of the last frame (trigger collider, other collider), and where the
        // trigger colliders were.
        private static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();
        private static Dictionary<Collider, Bounds> s_TriggerBounds = new Dictionary<Collider, Bounds>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        /// <summary>The colliders on the ray within maxDistance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, 0f, maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(ray, radius, maxDistance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastNonAlloc(new Ray(origin, direction), radius, results, maxDistance, layerMask);
        }

        /// <summary>The colliders on the layers whose bounds lie within radius of the position.</summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1)
        {
            int n = 0;
            foreach (Collider c in Collider.Live())
            {
                if (n >= results.Length) break;
                if (!OnLayers(c, layerMask)) continue;
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius) results[n++] = c;
            }
            return n;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
        }

        private static bool OnLayers(Collider c, int layerMask)
        {
            return (layerMask & (1 << c.m_GameObject.layer)) != 0;
        }

        /// <summary>The colliders that a sphere of radius moving along the ray meets (their bounds grown
        /// by the radius), nearest first.</summary>
        private static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Collider.Live())
            {
                if (!OnLayers(c, layerMask)) continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                float distance;
                if (Enters(ray, b, out distance) && distance <= maxDistance)
                {
                    Vector3 point = ray.origin + ray.direction * distance;
                    hits.Add(new RaycastHit { point = point, normal = -ray.direction, distance = distance, collider = c });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        /// <summary>Where the ray enters the box (0 when it starts inside).</summary>
        private static bool Enters(Ray ray, Bounds b, out float distance)
        {
            float near = 0f, far = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = o[axis], da = d[axis];
                if (Math.Abs(da) < 1e-8f)
                {
                    if (oa < lo[axis] || oa > hi[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - oa) / da, t2 = (hi[axis] - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }

        /// <summary>The top of the highest solid collider (not a character, not of the mover) under
        /// the point, not above the height the mover comes from.</summary>
        internal static bool GroundBelow(Vector3 point, float fromHeight, GameObject mover, out float ground)
        {
            ground = float.NegativeInfinity;
            foreach (Collider c in Collider.Live())
            {
                if (c.isTrigger || c is CharacterController || c.m_GameObject == mover) continue;
                Bounds b = c.bounds;
                Vector3 lo = b.min, hi = b.max;
                if (point.x < lo.x || point.x > hi.x || point.z < lo.z || point.z > hi.z || hi.y > fromHeight + 0.01f) continue;
                ground = Math.Max(ground, hi.y);
            }
            return !float.IsNegativeInfinity(ground);
        }

        /// <summary>Each frame: the trigger colliders and the colliders overlapping them, or met on the
        /// way since the last frame, tell both objects (OnTriggerEnter on a new contact, OnTriggerStay
        /// while it lasts, OnTriggerExit when it ends).</summary>
        internal static void Simulate()
        {
            List<Collider> live = Collider.Live();
            HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
            Dictionary<Collider, Bounds> triggerBounds = new Dictionary<Collider, Bounds>();
            foreach (Collider trigger in live)
            {
                if (!trigger.isTrigger) continue;
                Bounds tb = trigger.bounds, last;
                triggerBounds[trigger] = tb;
                if (s_TriggerBounds.TryGetValue(trigger, out last)) tb.Encapsulate(last);
                foreach (Collider other in live)
                {
                    if (other == trigger || other.m_GameObject == trigger.m_GameObject) continue;
                    if (other.isTrigger && contacts.Contains((other, trigger))) continue;
                    Bounds ob = other.bounds;
                    Vector3 d = tb.center - ob.center, reach = tb.extents + ob.extents;
                    if (Math.Abs(d.x) <= reach.x && Math.Abs(d.y) <= reach.y && Math.Abs(d.z) <= reach.z) contacts.Add((trigger, other));
                }
            }
            s_TriggerBounds = triggerBounds;
            HashSet<(Collider, Collider)> previous = s_Contacts;
            s_Contacts = contacts;
            foreach ((Collider, Collider) pair in contacts)
            {
                Tell(pair, previous.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            // As Unity: a contact that ends because a collider was disabled, deactivated or destroyed
            // tells no one.
            HashSet<Collider> alive = new HashSet<Collider>(live);
            foreach ((Collider, Collider) pair in previous)
            {
                if (!contacts.Contains(pair) && alive.Contains(pair.Item1) && alive.Contains(pair.Item2)) Tell(pair, "OnTriggerExit");
            }
        }

        private static void Tell((Collider, Collider) pair, string message)
        {
            GameObject a = pair.Item1.m_GameObject, b = pair.Item2.m_GameObject;
            if (a.activeInHierarchy && !pair.Item1.m_Destroyed) Messages.Send(a, message, pair.Item2);
            if (b.activeInHierarchy && !pair.Item2.m_Destroyed) Messages.Send(b, message, pair.Item1);
        }

        internal static void Reset()
        {
            s_Contacts = new HashSet<(Collider, Collider)>();
            s_TriggerBounds = new Dictionary<Collider, Bounds>();
        }
    }
}
