// Stand-in for Unity's 2D physics (UnityEngine.Physics2DModule): circle, capsule and polygon colliders
// placed by their transform; each frame a trigger collider and a non-trigger one that start or stop
// overlapping send OnTriggerEnter2D / OnTriggerExit2D to both objects (also when one is disabled);
// Raycast and the mouse messages hit the non-trigger collider under the point. No solver, no bodies.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        internal abstract Shape WorldShape();

        public Bounds bounds => WorldShape().box;

        /// <summary>The point itself when it is inside the collider, else the nearest point of its edge.</summary>
        public Vector2 ClosestPoint(Vector2 position) => WorldShape().Closest(position);

        protected Vector2 Center => transform.position;
        protected Vector2 Scale => new(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Shape WorldShape() => Shape.Round(Center, Center, radius * Mathf.Max(Scale.x, Scale.y));
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new(0.5f, 1f);

        public Vector2 size { get => m_Size; set => m_Size = value; }

        /// <summary>A vertical capsule: a segment with the radius of half its width.</summary>
        internal override Shape WorldShape()
        {
            var radius = size.x * Scale.x / 2;
            Vector2 axis = transform.rotation * Vector3.up * Mathf.Max(0, size.y * Scale.y / 2 - radius);
            return Shape.Round(Center + axis, Center - axis, radius);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> m_Paths = new() { Array.Empty<Vector2>() };

        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                while (m_Paths.Count < value) m_Paths.Add(Array.Empty<Vector2>());
                if (m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value);
            }
        }

        public Vector2[] points { set => SetPath(0, value); }

        public void SetPath(int index, Vector2[] points) => m_Paths[index] = (Vector2[])points.Clone();

        internal override Shape WorldShape() => Shape.Polygon(m_Paths
            .Select(path => path.Select(p => (Vector2)transform.TransformPoint(p)).ToArray()).ToList());
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D trigger, Collider2D other)> contacts = new();
        static Collider2D hovered, pressed;

        /// <summary>Hits the non-trigger collider under the origin (a zero direction asks what is there).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new() { collider = Under(origin) };

        static IEnumerable<Collider2D> Live() =>
            Player.components.OfType<Collider2D>().Where(c => c.isActiveAndEnabled).ToArray();

        static Collider2D Under(Vector2 point) => Live().Where(c => !c.isTrigger)
            .Select(c => (c, shape: c.WorldShape())).Where(x => x.shape.Contains(point))
            .OrderBy(x => Vector2.Distance(x.shape.Middle, point)).Select(x => x.c).FirstOrDefault();

        /// <summary>
        /// Pairs form here without any Rigidbody2D, unlike Unity, where trigger messages need a
        /// Rigidbody2D on at least one of the two colliders.
        /// </summary>
        internal static void Step()
        {
            var live = Live().Select(c => (c, shape: c.WorldShape())).ToArray();
            var now = new List<(Collider2D, Collider2D)>();
            foreach (var t in live.Where(x => x.c.isTrigger))
            foreach (var o in live.Where(x => !x.c.isTrigger && x.c.gameObject != t.c.gameObject))
                if (t.shape.Overlaps(o.shape)) now.Add((t.c, o.c));
            foreach (var gone in contacts.Except(now).ToArray()) Exit(gone);
            foreach (var pair in now.Where(p => !contacts.Contains(p)))
            {
                if (!pair.Item1.isActiveAndEnabled || !pair.Item2.isActiveAndEnabled) continue;
                contacts.Add(pair);
                Player.SendToObject(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
                Player.SendToObject(pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
            }
            StepMouse();
        }

        /// <summary>
        /// Only OnMouseEnter, OnMouseExit and OnMouseUpAsButton are sent here, unlike Unity, which
        /// also sends OnMouseDown, OnMouseUp, OnMouseDrag and OnMouseOver.
        /// </summary>
        static void StepMouse()
        {
            if (EventSystem.current) EventSystem.current.Poll();
            var overUI = EventSystem.current && EventSystem.current.IsPointerOverGameObject();
            var under = overUI ? null : Under(Input.mousePosition);
            if (under != hovered)
            {
                if (hovered) Player.SendToObject(hovered.gameObject, "OnMouseExit", null);
                hovered = under;
                if (under) Player.SendToObject(under.gameObject, "OnMouseEnter", null);
            }
            if (Input.GetMouseButtonDown(0)) pressed = under;
            if (!Input.GetMouseButtonUp(0)) return;
            if (under && under == pressed) Player.SendToObject(under.gameObject, "OnMouseUpAsButton", null);
            pressed = null;
        }

        static void Exit((Collider2D trigger, Collider2D other) pair)
        {
            if (!contacts.Remove(pair)) return;
            Player.SendToObject(pair.trigger.gameObject, "OnTriggerExit2D", pair.other);
            Player.SendToObject(pair.other.gameObject, "OnTriggerExit2D", pair.trigger);
        }

        /// <summary>A collider that is disabled, deactivated or destroyed leaves its contacts.</summary>
        internal static void Drop(Collider2D collider)
        {
            foreach (var pair in contacts.Where(p => p.trigger == collider || p.other == collider).ToArray()) Exit(pair);
        }

        internal static void Clear()
        {
            contacts.Clear();
            hovered = pressed = null;
        }
    }

    /// <summary>A world shape: a segment with a radius (circle, capsule) or polygon paths read even-odd.</summary>
    internal sealed class Shape
    {
        Vector2 a, b;
        float r;
        List<Vector2[]> paths;
        internal Bounds box;

        internal static Shape Round(Vector2 a, Vector2 b, float r)
        {
            var min = new Vector2(Mathf.Min(a.x, b.x) - r, Mathf.Min(a.y, b.y) - r);
            var max = new Vector2(Mathf.Max(a.x, b.x) + r, Mathf.Max(a.y, b.y) + r);
            return new Shape { a = a, b = b, r = r, box = new Bounds((min + max) / 2, max - min) };
        }

        internal static Shape Polygon(List<Vector2[]> paths)
        {
            var all = paths.SelectMany(p => p).DefaultIfEmpty().ToArray();
            var min = new Vector2(all.Min(p => p.x), all.Min(p => p.y));
            var max = new Vector2(all.Max(p => p.x), all.Max(p => p.y));
            return new Shape { paths = paths, box = new Bounds((min + max) / 2, max - min) };
        }

        internal Vector2 Middle => box.center;

        IEnumerable<(Vector2, Vector2)> Edges => paths.Where(p => p.Length > 1)
            .SelectMany(p => p.Select((v, i) => (v, p[(i + 1) % p.Length])));

        bool InsidePaths(Vector2 p) => Edges.Count(e =>
            (e.Item1.y > p.y) != (e.Item2.y > p.y) &&
            p.x < (e.Item2.x - e.Item1.x) * (p.y - e.Item1.y) / (e.Item2.y - e.Item1.y) + e.Item1.x) % 2 == 1;

        internal bool Contains(Vector2 p) => paths == null ? SegmentDistance(p, a, b) <= r : InsidePaths(p);

        internal bool Overlaps(Shape o)
        {
            if (!box.Intersects(o.box)) return false;
            if (paths == null && o.paths == null) return SegmentsDistance(a, b, o.a, o.b) <= r + o.r;
            var (poly, round) = paths != null ? (this, o) : (o, this);
            return poly.Contains(round.a) || poly.Edges.Any(e => SegmentsDistance(e.Item1, e.Item2, round.a, round.b) <= round.r);
        }

        internal Vector2 Closest(Vector2 p)
        {
            if (Contains(p)) return p;
            if (paths == null)
            {
                var q = ClosestOnSegment(p, a, b);
                return q + (p - q).normalized * r;
            }
            return Edges.Select(e => ClosestOnSegment(p, e.Item1, e.Item2)).OrderBy(q => Vector2.Distance(p, q)).First();
        }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            var t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return a + ab * t;
        }

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b) => Vector2.Distance(p, ClosestOnSegment(p, a, b));

        static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        static float SegmentsDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            if (Math.Sign(Cross(a, b, c)) * Math.Sign(Cross(a, b, d)) < 0 && Math.Sign(Cross(c, d, a)) * Math.Sign(Cross(c, d, b)) < 0)
                return 0;
            return Mathf.Min(Mathf.Min(SegmentDistance(a, c, d), SegmentDistance(b, c, d)),
                Mathf.Min(SegmentDistance(c, a, b), SegmentDistance(d, a, b)));
        }
    }
}
