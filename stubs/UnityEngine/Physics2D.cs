// Engine stand-in (not Unity): 2D colliders and point queries against them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        internal abstract bool ContainsLocal(Vector2 p);

        /// <summary>Whether a world point lies inside the collider's shape.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(new Vector2(local.x, local.y) - offset);
        }

        internal abstract Rect LocalRect { get; }

        /// <summary>World-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Rect r = LocalRect;
                Vector3 a = transform.TransformPoint(new Vector3(r.xMin + offset.x, r.yMin + offset.y)), b = transform.TransformPoint(new Vector3(r.xMax + offset.x, r.yMax + offset.y));
                Vector3 c = transform.TransformPoint(new Vector3(r.xMin + offset.x, r.yMax + offset.y)), d = transform.TransformPoint(new Vector3(r.xMax + offset.x, r.yMin + offset.y));
                Vector3 min = new Vector3(Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)), Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)), transform.position.z);
                Vector3 max = new Vector3(Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x)), Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)), transform.position.z);
                return new Bounds((min + max) / 2, max - min);
            }
        }

        internal bool Live => enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool ContainsLocal(Vector2 p) => Mathf.Abs(p.x) <= size.x / 2 && Mathf.Abs(p.y) <= size.y / 2;
        internal override Rect LocalRect => new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool ContainsLocal(Vector2 p) => p.magnitude <= radius;
        internal override Rect LocalRect => new Rect(-radius, -radius, radius * 2, radius * 2);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool ContainsLocal(Vector2 p)
        {
            float r = Mathf.Min(size.x, size.y) / 2;
            float hx = Mathf.Max(0, size.x / 2 - r), hy = Mathf.Max(0, size.y / 2 - r);
            var q = new Vector2(Mathf.Max(0, Mathf.Abs(p.x) - hx), Mathf.Max(0, Mathf.Abs(p.y) - hy));
            return q.magnitude <= r;
        }
        internal override Rect LocalRect => new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y) &&
                    p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
        internal override Rect LocalRect
        {
            get
            {
                if (points.Length == 0) return new Rect();
                float x0 = points[0].x, x1 = x0, y0 = points[0].y, y1 = y0;
                foreach (var q in points) { x0 = Mathf.Min(x0, q.x); x1 = Mathf.Max(x1, q.x); y0 = Mathf.Min(y0, q.y); y1 = Mathf.Max(y1, q.y); }
                return new Rect(x0, y0, x1 - x0, y1 - y0);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>The enabled colliders that contain the point, the front-most (lowest z) first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            var hits = new List<Collider2D>();
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.GetComponents<Collider2D>())
                        if (c.Live && c.OverlapPoint(point)) hits.Add(c);
            hits.Reverse();
            return hits.OrderBy(c => c.transform.position.z).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            var all = OverlapPointAll(point);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>A ray of no length (the way the game uses it): the colliders at the origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = 0, int layerMask = -1)
        {
            // This stub ignores direction, distance and layerMask and returns only the colliders
            // covering the origin, each with point set to the origin. Unity instead casts along
            // the ray up to the distance, filters by the mask, and reports the surface point hit.
            var hits = new List<RaycastHit2D>();
            foreach (var c in OverlapPointAll(origin)) hits.Add(new RaycastHit2D { collider = c, point = origin });
            return hits.ToArray();
        }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Only "Default" maps to layer 0 here, and every other name gives -1. Unity returns the
        /// index of any layer defined in the project settings.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : -1;
    }
}
