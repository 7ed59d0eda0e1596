// Plain stand-in for the Unity engine's physics: colliders (oriented box, terrain heightfield,
// character controller), Rigidbody and the ray and sphere casts. Not the engine; see README.md.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A shape that casts hit and character controllers collide with.</summary>
    public abstract class Collider : Component
    {
        /// <summary>Gap a cast's start may be from a shape and still count as touching it.</summary>
        private const float Skin = 0.005f;

        public bool enabled { get; set; } = true;
        public abstract Bounds bounds { get; }

        /// <summary>The Rigidbody on this object or its nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                }
                return null;
            }
        }

        /// <summary>Signed distance from the point to the shape (negative inside), its outward normal and nearest surface point.</summary>
        internal abstract float Gap(Vector3 p_point, out Vector3 p_normal, out Vector3 p_surface);

        /// <summary>Smallest gap along the segment a-b; the gap of a convex shape is convex along it.</summary>
        internal float SegmentGap(Vector3 p_a, Vector3 p_b, out Vector3 p_normal, out Vector3 p_surface)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 24; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (Gap(Vector3.Lerp(p_a, p_b, m1), out _, out _) < Gap(Vector3.Lerp(p_a, p_b, m2), out _, out _)) hi = m2;
                else lo = m1;
            }
            return Gap(Vector3.Lerp(p_a, p_b, (lo + hi) / 2f), out p_normal, out p_surface);
        }

        /// <summary>
        /// Marches a sphere (radius 0: a ray) along the normalized direction by the gap at each step;
        /// no hit when it starts inside or touching the shape.
        /// </summary>
        internal bool Cast(Vector3 p_origin, Vector3 p_direction, float p_radius, float p_maxDistance, out RaycastHit p_hit)
        {
            p_hit = default;
            float t = 0f, last = 0f;
            for (int i = 0; i < 200 && t <= p_maxDistance; i++)
            {
                float gap = Gap(p_origin + p_direction * t, out Vector3 normal, out Vector3 surface) - p_radius;
                if (i == 0 && gap < Skin) return false;
                if (gap < 1e-4f)
                {
                    // A step past the surface (a curved heightfield) is halved back onto it.
                    for (float lo = last, hi = t; gap < -1e-3f && hi - lo > 1e-5f;)
                    {
                        t = (lo + hi) / 2f;
                        gap = Gap(p_origin + p_direction * t, out normal, out surface) - p_radius;
                        if (gap < 0f) hi = t;
                        else lo = t;
                    }
                    p_hit = new RaycastHit { point = surface, normal = normal, distance = t, collider = this };
                    return true;
                }
                last = t;
                t += gap;
            }
            return false;
        }

        /// <summary>Signed distance to a box of these half extents, turned by the rotation.</summary>
        internal static float BoxGap(Vector3 p_point, Vector3 p_center, Quaternion p_rotation, Vector3 p_extents, out Vector3 p_normal, out Vector3 p_surface)
        {
            Vector3 q = Quaternion.Inverse(p_rotation) * (p_point - p_center), e = p_extents;
            var local = new Vector3(Mathf.Clamp(q.x, -e.x, e.x), Mathf.Clamp(q.y, -e.y, e.y), Mathf.Clamp(q.z, -e.z, e.z));
            float gap = (q - local).magnitude;
            Vector3 n;
            if (gap > 1e-6f) n = (q - local) / gap;
            else
            {
                // Inside: out through the nearest face.
                float dx = Mathf.Abs(q.x) - e.x, dy = Mathf.Abs(q.y) - e.y, dz = Mathf.Abs(q.z) - e.z;
                gap = Mathf.Max(dx, Mathf.Max(dy, dz));
                n = dx == gap ? new Vector3(q.x < 0 ? -1 : 1, 0, 0) : dy == gap ? new Vector3(0, q.y < 0 ? -1 : 1, 0) : new Vector3(0, 0, q.z < 0 ? -1 : 1);
                local = q - n * gap;
            }
            p_normal = p_rotation * n;
            p_surface = p_center + p_rotation * local;
            return gap;
        }
    }

    /// <summary>A box that turns with its transform (scale ignored): tilted, it is a slope.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        private Vector3 WorldCenter => transform.position + transform.rotation * center;

        /// <summary>The world box around the turned box.</summary>
        public override Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                static Vector3 Abs(Vector3 p_v) => new Vector3(Mathf.Abs(p_v.x), Mathf.Abs(p_v.y), Mathf.Abs(p_v.z));
                return new Bounds(WorldCenter, Abs(r * new Vector3(size.x, 0, 0)) + Abs(r * new Vector3(0, size.y, 0)) + Abs(r * new Vector3(0, 0, size.z)));
            }
        }

        internal override float Gap(Vector3 p_point, out Vector3 p_normal, out Vector3 p_surface) =>
            BoxGap(p_point, WorldCenter, transform.rotation, size / 2f, out p_normal, out p_surface);
    }

    /// <summary>The heightfield of the Terrain on this object, over the terrain's x/z area.</summary>
    public class TerrainCollider : Collider
    {
        private Terrain Terrain => GetComponent<Terrain>();

        public override Bounds bounds
        {
            get
            {
                Vector3 size = Terrain.terrainData.size;
                return new Bounds(transform.position + size / 2f, size);
            }
        }

        /// <summary>Height above the tangent plane under the point; outside the area, at least the way to it.</summary>
        internal override float Gap(Vector3 p_point, out Vector3 p_normal, out Vector3 p_surface)
        {
            Terrain terrain = Terrain;
            Vector3 local = p_point - transform.position, size = terrain.terrainData.size;
            Vector3 dx = Vector3.right * 0.01f, dz = Vector3.forward * 0.01f;
            p_normal = new Vector3(terrain.SampleHeight(p_point - dx) - terrain.SampleHeight(p_point + dx), 0.02f,
                terrain.SampleHeight(p_point - dz) - terrain.SampleHeight(p_point + dz)).normalized;
            float gap = (local.y - terrain.SampleHeight(p_point)) * p_normal.y;
            p_surface = p_point - p_normal * gap;
            float outside = Mathf.Max(Mathf.Max(-local.x, local.x - size.x), Mathf.Max(-local.z, local.z - size.z));
            return outside > 0f ? Mathf.Max(outside, gap) : gap;
        }
    }

    /// <summary>
    /// A vertical capsule moved by Move, which slides along other colliders; casts see it as its
    /// bounds.
    /// </summary>
    public class CharacterController : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;
        public float slopeLimit = 45f;
        public Vector3 center;

        /// <summary>Displacement of the last Move over the frame's deltaTime.</summary>
        public Vector3 velocity { get; private set; }

        private Vector3 WorldCenter => transform.position + center;
        public override Bounds bounds => new Bounds(WorldCenter, new Vector3(radius * 2f, height, radius * 2f));

        internal override float Gap(Vector3 p_point, out Vector3 p_normal, out Vector3 p_surface) =>
            BoxGap(p_point, WorldCenter, Quaternion.identity, bounds.extents, out p_normal, out p_surface);

        /// <summary>Moves by the horizontal part of the motion, then by the vertical part; nothing while disabled.</summary>
        public void Move(Vector3 p_motion)
        {
            if (!enabled) return;
            Vector3 start = transform.position;
            Pass(new Vector3(p_motion.x, 0f, p_motion.z));
            Pass(new Vector3(0f, p_motion.y, 0f));
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
        }

        /// <summary>
        /// Moves in steps of at most half the radius, pushing the capsule out of every other enabled
        /// collider after each; then tells this object's behaviours of each collider touched.
        /// </summary>
        private void Pass(Vector3 p_motion)
        {
            float length = p_motion.magnitude;
            if (length < 1e-6f) return;
            Vector3 direction = p_motion / length, axis = Vector3.up * Mathf.Max(0f, height / 2f - radius);
            float minUp = Mathf.Cos(slopeLimit * Mathf.Deg2Rad);
            Collider[] others = EngineLoop.FindAll<Collider>().Where(p_collider => p_collider.enabled && p_collider.gameObject != gameObject).ToArray();
            var touched = new Dictionary<Collider, ControllerColliderHit>();
            int steps = (int)(length / (radius / 2f)) + 1;
            for (int i = 0; i < steps; i++)
            {
                transform.position += p_motion / steps;
                // A few rounds settle corners where two colliders push at once.
                for (int round = 0; round < 3; round++)
                {
                    foreach (Collider other in others)
                    {
                        Vector3 c = WorldCenter;
                        float depth = radius - other.SegmentGap(c - axis, c + axis, out Vector3 normal, out Vector3 point);
                        if (depth <= 1e-4f) continue;
                        // Walkable ground lifts the controller, a steep one stops the sideways pass as a
                        // wall does; anything else pushes it out along the normal (a steep slope slides it).
                        bool walkable = normal.y >= minUp;
                        var flat = new Vector3(normal.x, 0f, normal.z);
                        transform.position += walkable && direction.y <= 0f ? Vector3.up * (depth / normal.y)
                            : !walkable && normal.y >= 0f && direction.y == 0f ? flat * (depth / flat.sqrMagnitude)
                            : normal * depth;
                        if (!touched.ContainsKey(other))
                        {
                            touched[other] = new ControllerColliderHit { collider = other, point = point, normal = normal, moveDirection = direction };
                        }
                    }
                }
            }
            foreach (ControllerColliderHit hit in touched.Values) gameObject.SendMessage("OnControllerColliderHit", hit);
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public Vector3 moveDirection;
    }

    public enum ForceMode { Impulse }

    /// <summary>A body's velocity and mass; nothing moves it.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1f;
        public Vector3 velocity;

        /// <summary>An impulse: the velocity changes by the force over the mass.</summary>
        public void AddForce(Vector3 p_force, ForceMode p_mode) => velocity += p_force / mass;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    /// <summary>Casts against the enabled colliders of the loaded objects; the nearest hit wins.</summary>
    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast".</summary>
        public static int DefaultRaycastLayers => ~(1 << LayerMask.NameToLayer("Ignore Raycast"));

        public static bool Raycast(Vector3 p_origin, Vector3 p_direction, out RaycastHit p_hitInfo, float p_maxDistance = float.PositiveInfinity) =>
            Raycast(p_origin, p_direction, out p_hitInfo, p_maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 p_origin, Vector3 p_direction, out RaycastHit p_hitInfo, float p_maxDistance, int p_layerMask) =>
            Nearest(CastAll(p_origin, p_direction, 0f, p_maxDistance, p_layerMask), out p_hitInfo);

        public static bool SphereCast(Ray p_ray, float p_radius, out RaycastHit p_hitInfo, float distance, int p_layerMask) =>
            Nearest(CastAll(p_ray.origin, p_ray.direction, p_radius, distance, p_layerMask), out p_hitInfo);

        public static RaycastHit[] SphereCastAll(Ray p_ray, float p_radius, float p_maxDistance, int p_layerMask) =>
            CastAll(p_ray.origin, p_ray.direction, p_radius, p_maxDistance, p_layerMask).ToArray();

        /// <summary>Nothing to do: casts read the transforms as they are.</summary>
        public static void SyncTransforms() { }

        /// <summary>The hit on each collider in the mask, in no order.</summary>
        internal static IEnumerable<RaycastHit> CastAll(Vector3 p_origin, Vector3 p_direction, float p_radius, float p_maxDistance, int p_layerMask)
        {
            Vector3 direction = p_direction.normalized;
            foreach (Collider collider in EngineLoop.FindAll<Collider>())
            {
                if (collider.enabled && (p_layerMask & 1 << collider.gameObject.layer) != 0 &&
                    collider.Cast(p_origin, direction, p_radius, p_maxDistance, out RaycastHit hit)) yield return hit;
            }
        }

        private static bool Nearest(IEnumerable<RaycastHit> p_hits, out RaycastHit p_hit)
        {
            p_hit = p_hits.OrderBy(p_candidate => p_candidate.distance).FirstOrDefault();
            return p_hit.collider != null;
        }
    }
}
