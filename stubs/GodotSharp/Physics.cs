// Stand-in for Godot 3's C# API: 2D physics done plainly. Bodies are points; rock is every CollisionPolygon2D under a StaticBody2D.
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class StaticBody2D : Node2D { }
    public class CollisionPolygon2D : Node2D { public Vector2[] Polygon { get; set; } = new Vector2[0]; }

    public class KinematicCollision2D
    {
        public Vector2 Position { get; internal set; }
        public Vector2 Normal { get; internal set; }
    }

    internal static class Rock
    {
        // Each rock edge in global coordinates with its outward normal.
        private static List<(Vector2 a, Vector2 b, Vector2 normal)> Edges(SceneTree tree)
        {
            if (tree.rock != null) return tree.rock;
            tree.rock = new List<(Vector2, Vector2, Vector2)>();
            foreach (CollisionPolygon2D col in tree.Root.Walk().OfType<CollisionPolygon2D>().Where(c => c.GetParent() is StaticBody2D))
            {
                Vector2[] p = Global(col);
                float winding = 0;
                for (int i = 0; i < p.Length; i++) winding += p[i].Cross(p[(i + 1) % p.Length]);
                for (int i = 0; i < p.Length; i++)
                {
                    Vector2 a = p[i], b = p[(i + 1) % p.Length];
                    Vector2 normal = new Vector2(b.y - a.y, a.x - b.x).Normalized();
                    tree.rock.Add((a, b, winding < 0 ? -normal : normal));
                }
            }
            return tree.rock;
        }

        /// <summary>
        /// Only the global position is added here; the rotation and scale of the polygon and its
        /// parents are ignored, whereas Godot applies the whole global transform.
        /// </summary>
        internal static Vector2[] Global(CollisionPolygon2D col) => col.Polygon.Select(v => v + col.GlobalPosition).ToArray();

        // The first rock edge that the move enters: the contact, and the edge's normal facing the body.
        internal static KinematicCollision2D Cast(SceneTree tree, Vector2 from, Vector2 motion)
        {
            KinematicCollision2D first = null;
            float firstT = float.MaxValue;
            foreach (var (a, b, normal) in Edges(tree))
            {
                if (motion.Dot(normal) >= 0) continue;
                Vector2 edge = b - a, toA = a - from;
                float den = motion.Cross(edge);
                float t = toA.Cross(edge) / den, u = toA.Cross(motion) / den;
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1 && t < firstT)
                {
                    firstT = t;
                    first = new KinematicCollision2D { Position = from + motion * t, Normal = normal };
                }
            }
            return first;
        }

        internal static bool Contains(Vector2[] polygon, Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                Vector2 a = polygon[i], b = polygon[j];
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public class KinematicBody2D : Node2D
    {
        private const float Margin = 0.05f, Step = 1 / 60f, FloorTolerance = 0.01f;
        private readonly List<KinematicCollision2D> slides = new List<KinematicCollision2D>();
        private bool onFloor;
        private Vector2 floorNormal;

        public KinematicCollision2D MoveAndCollide(Vector2 relVec, bool infiniteInertia = true, bool excludeRaycastShapes = true, bool testOnly = false)
        {
            KinematicCollision2D hit = Rock.Cast(GetTree(), GlobalPosition, relVec);
            if (!testOnly) GlobalPosition = hit == null ? GlobalPosition + relVec : hit.Position + hit.Normal * Margin;
            return hit;
        }

        /// <summary>
        /// stopOnSlope and infiniteInertia are ignored here; in Godot, stopOnSlope keeps a body
        /// standing still on a slope.
        /// </summary>
        public Vector2 MoveAndSlide(Vector2 linearVelocity, Vector2 floorNormal, bool stopOnSlope = false, int maxSlides = 4, float floorMaxAngle = 0.785398f, bool infiniteInertia = true)
        {
            slides.Clear();
            onFloor = false;
            // The motion uses a fixed 1/60 s here, while Godot scales it by the actual physics
            // step.
            Vector2 motion = linearVelocity * Step;
            for (int i = 0; i < maxSlides && motion != Vector2.Zero; i++)
            {
                Vector2 target = GlobalPosition + motion;
                KinematicCollision2D hit = MoveAndCollide(motion);
                if (hit == null) break;
                slides.Add(hit);
                Floor(hit, floorNormal, floorMaxAngle);
                motion = Slide(target - GlobalPosition, hit.Normal);
                linearVelocity = Slide(linearVelocity, hit.Normal);
            }
            return linearVelocity;
        }

        // As MoveAndSlide; then, not moving up, a floor within the snap vector below keeps the body on it.
        public Vector2 MoveAndSlideWithSnap(Vector2 linearVelocity, Vector2 snap, Vector2 floorNormal, bool stopOnSlope = false, int maxSlides = 4, float floorMaxAngle = 0.785398f, bool infiniteInertia = true)
        {
            Vector2 velocity = MoveAndSlide(linearVelocity, floorNormal, stopOnSlope, maxSlides, floorMaxAngle, infiniteInertia);
            if (!onFloor && snap != Vector2.Zero && linearVelocity.Dot(floorNormal) <= 0)
            {
                KinematicCollision2D hit = Rock.Cast(GetTree(), GlobalPosition, snap);
                if (hit != null && Floor(hit, floorNormal, floorMaxAngle))
                    GlobalPosition = hit.Position + hit.Normal * Margin;
            }
            return velocity;
        }

        private bool Floor(KinematicCollision2D hit, Vector2 up, float floorMaxAngle)
        {
            if (up == Vector2.Zero || System.MathF.Acos(Mathf.Clamp(hit.Normal.Dot(up), -1, 1)) > floorMaxAngle + FloorTolerance) return false;
            onFloor = true;
            floorNormal = hit.Normal;
            return true;
        }

        private static Vector2 Slide(Vector2 v, Vector2 normal) => v - normal * v.Dot(normal);

        public bool IsOnFloor() => onFloor;
        public Vector2 GetFloorNormal() => floorNormal;
        public int GetSlideCount() => slides.Count;
        public KinematicCollision2D GetSlideCollision(int slideIdx) => slides[slideIdx];
    }

    public class RayCast2D : Node2D
    {
        private KinematicCollision2D hit;
        public Vector2 CastTo { get; set; } = new Vector2(0, 50);
        /// <summary>
        /// The hit changes only when ForceRaycastUpdate is called; an enabled Godot RayCast2D also
        /// updates every physics frame.
        /// </summary>
        public void ForceRaycastUpdate() => hit = Rock.Cast(GetTree(), GlobalPosition, CastTo);
        public bool IsColliding() => hit != null;
        public Vector2 GetCollisionPoint() => hit.Position;
        public Vector2 GetCollisionNormal() => hit.Normal;
    }

    public class Area2D : Node2D
    {
        private readonly HashSet<KinematicBody2D> inside = new HashSet<KinematicBody2D>();

        // After a physics step: a body whose point came inside one of the area's polygons enters, one that left exits.
        internal void Detect(List<KinematicBody2D> bodies)
        {
            var polygons = children.OfType<CollisionPolygon2D>().Select(Rock.Global).ToList();
            // Only kinematic bodies are tested here, while Godot areas also report static and
            // rigid bodies.
            foreach (KinematicBody2D body in bodies.Union(inside).ToList())
            {
                bool now = body.GetTree() != null && polygons.Any(p => Rock.Contains(p, body.GlobalPosition));
                if (now && inside.Add(body)) EmitSignal("body_entered", body);
                else if (!now && inside.Remove(body)) EmitSignal("body_exited", body);
            }
        }
    }
}
