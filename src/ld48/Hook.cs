/*
 * Moves the flying end of a rope. Each physics tick it may reel the rope in. Unless affixed, it
 * then falls under light gravity in 60 collision-checked slices, tells the rope when it strikes
 * terrain, keeps the rope's first segment pinned to itself, and wraps the rope where that segment
 * crosses terrain. A rope longer than Hero.maxRopeLength drags it back.
 */
using Godot;
using ld48;

public class Hook : KinematicBody2D
{
    private static readonly Vector2 gravity = new Vector2(0, 0.2f);

    public Vector2 velocity;
    public RopeController rope;

    public bool affixed;

    public bool retracting;
    private float retractSpeed;

    private RayCast2D ropeRay;
    private Sprite sprite;

    public override void _Ready()
    {
        base._Ready();
        ropeRay = GetNode<RayCast2D>("RopeRay");
        sprite = GetNode<Sprite>("Sprite");
    }

    public override void _Process(float delta)
    {
        base._Process(delta);
        Update();
    }

    public override void _PhysicsProcess(float delta)
    {
        base._PhysicsProcess(delta);

        if (retracting)
        {
            // The retract speed closes 1/30 of its gap to 50 each tick, so it is 1.67 after the
            // first tick and passes the 0.1 threshold at once.
            retractSpeed += (50 - retractSpeed) / 30;
        }

        if (retractSpeed > 0.1f)
        {
            rope.RetractStart(retractSpeed);
            if (rope.RopeExists())
            {
                Position = rope.StartSegment().a;
            }
        }

        if (affixed) return;

        velocity += gravity;

        // MoveAndCollide takes a distance, not a speed, so the 60 slices move the hook by the full
        // velocity each tick.
        Vector2 v = velocity / 60;

        for (int i = 0; i < 60; i++)
        {
            KinematicCollision2D col = MoveAndCollide(v, true, true, false);
            if (col != null)
            {
                rope.HookHit(this, col.Position, col.Normal);
                rope.StartSegment().freeze = true;
                rope.StartSegment().slippable = true;
            }
            // The rope can be gone after a hit, so the loop stops before touching its segments.
            if (!rope.RopeExists()) return;
            rope.StartSegment().a = Position;
            // The ray runs from the hook to the far end of the first segment. A hit means terrain
            // lies between them, so the rope gets a new anchor at that point.
            ropeRay.CastTo = rope.StartSegment().b - Position;
            ropeRay.ForceRaycastUpdate();
            if (ropeRay.IsColliding())
            {
                rope.BackAffixRope(ropeRay.GetCollisionPoint(), ropeRay.GetCollisionNormal());
            }
        }

        float ropeLength = rope.RopeLength();

        float limitPull = 1f;
        // Past the limit, the velocity along the segment is removed and the hook slides by the
        // excess. For example, a length of 1600 gives a pull of 100.
        if (Hero.maxRopeLength < ropeLength)
        {
            Vector2 tDirection = rope.StartSegment().Direction();
            float pullForce = ropeLength - Hero.maxRopeLength;
            velocity -= velocity.Project(tDirection) * limitPull;
            MoveAndSlide(tDirection * pullForce * limitPull, Vector2.Up);
        }

        sprite.Rotation = velocity.Angle() + Mathf.Pi / 2;
        sprite.Position = velocity.Normalized() * 3;
    }
}
