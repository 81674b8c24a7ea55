// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Colliders and the ray and overlap queries, answered from the colliders' shapes. Nothing is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// This stub's hit carries only the collider, point and distance, with no normal, whereas
    /// Unity's RaycastHit also reports the surface normal.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
    }

    /// <summary>A convex shape known by its closest point to any point; queried while enabled on an active scene object.</summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool IsQueryable => !m_Destroyed && enabled && m_GameObject != null && !m_GameObject.m_Asset && m_GameObject.activeInHierarchy;
        public abstract Bounds bounds { get; }
        internal abstract Vector3 Closest(Vector3 point);

        /// <summary>Marches along the ray by the distance to the shape until it touches it.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!IsQueryable || !bounds.IntersectRay(ray, out float t) || t > maxDistance) return false;
            float end = Math.Min(maxDistance, t + bounds.size.magnitude + 1e-3f);
            // The hit is found by marching, not solved exactly as in Unity: a point within 1e-4 of
            // the surface counts as a hit, and the march stops after 100 steps or past the shape's
            // bounds, so the point and distance are approximate.
            for (int i = 0; i < 100 && t <= end; i++)
            {
                Vector3 p = ray.GetPoint(t);
                float gap = (p - Closest(p)).magnitude;
                if (gap > 1e-4f) { t += gap; continue; }
                hitInfo = new RaycastHit { m_Collider = this, distance = t, point = p };
                return true;
            }
            return false;
        }

        internal static Vector3 OnSphere(Vector3 point, Vector3 center, float radius)
        {
            Vector3 d = point - center;
            return d.magnitude <= radius ? point : center + d.normalized * radius;
        }

        internal float MaxScale(int skipAxis)
        {
            Vector3 s = transform.lossyScale;
            float m = 0;
            for (int i = 0; i < 3; i++) if (i != skipAxis) m = Math.Max(m, Math.Abs(s[i]));
            return m;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * MaxScale(-1)));
        internal override Vector3 Closest(Vector3 point) => OnSphere(point, transform.TransformPoint(center), radius * MaxScale(-1));
    }

    /// <summary>A box in its transform's space: rotation and scale apply.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }

        internal override Vector3 Closest(Vector3 point)
        {
            Vector3 p = transform.InverseTransformPoint(point), e = size * 0.5f;
            return transform.TransformPoint(Vector3.Max(center - e, Vector3.Min(center + e, p)));
        }
    }

    /// <summary>A capsule along an axis of its transform (0 = X, 1 = Y, 2 = Z): a sphere swept along a segment.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            r = radius * MaxScale(direction);
            Vector3 axis = Vector3.zero;
            axis[direction] = Math.Max(0f, height * Math.Abs(transform.lossyScale[direction]) * 0.5f - r);
            Vector3 c = transform.TransformPoint(center), d = transform.TransformDirection(axis);
            a = c - d;
            b = c + d;
        }

        public override Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float r);
                var box = new Bounds(a, Vector3.one * 2f * r);
                box.Encapsulate(new Bounds(b, Vector3.one * 2f * r));
                return box;
            }
        }

        internal override Vector3 Closest(Vector3 point)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 ab = b - a;
            Vector3 c = ab.sqrMagnitude > 0 ? a + ab * Mathf.Clamp01(Vector3.Dot(point - a, ab) / ab.sqrMagnitude) : a;
            return OnSphere(point, c, r);
        }
    }

    /// <summary>Queries over the colliders of active scene objects whose layer is in the mask.</summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        static List<Collider> Colliders(int layerMask)
            => EngineHost.SceneObjects().Where(g => (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.m_Components.OfType<Collider>()).Where(c => c.IsQueryable).ToList();

        /// <summary>
        /// The hits are sorted nearest first here, whereas Unity gives RaycastAll results in no
        /// defined order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
                if (c.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>Colliders whose shape comes within radius of the position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
            => Colliders(layerMask).Where(c => (c.Closest(position) - position).sqrMagnitude <= radius * radius).ToArray();
    }
}
