/*
 * Runs a grappling rope as an ordered list of straight segments. The first segment starts at the
 * hook, the last ends at the hero, and each joint between them is an anchor where the rope wrapped
 * around geometry. Each frame it charges and throws the hook and eases the rope friction. Each
 * physics tick it handles climbing and holds the hero to an allowed length. UpdateRope adds
 * anchors where a ray from the hero hits something and removes them when the rope swings back. The
 * hook must be set before BackAffixRope can make the first segment, and DropRope clears
 * everything.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;
using static ld48.Extensions;

public class RopeController : Node2D
{
	static readonly float MinRopeFriction = 0.025f;
	static readonly float MaxRopeFriction = 0.9f;
	static readonly float MaxThrowSpeed = 20f;

	public float climbVelocity = 0f;
	/// <summary>
	/// Rope length the hero may hang on; anything beyond it is slack that _PhysicsProcess pulls in
	/// or pays out.
	/// </summary>
	private float allowedLength = 0f;
	private float ropeFriction = MaxRopeFriction;
	public Hook hook = null;
	private PackedScene ropeScene;
	private PackedScene hookScene;
	private RayCast2D ropeRay;

	public Hero hero;

	List<RopeSegment> ropeSegments = new List<RopeSegment>();

	private Node world;
	/// <summary>
	/// Throw charge from 0 to 1, built while the rope action is held and reset once the hook is
	/// thrown.
	/// </summary>
	private float ropeCharge = 0;
	private AudioStreamPlayer2D firePlayer, hitPlayer;

	public override void _Ready()
	{
		base._Ready();
		firePlayer = GetNode<AudioStreamPlayer2D>("ThrowPlayer");
		hitPlayer = GetNode<AudioStreamPlayer2D>("HitPlayer");
		ropeRay = GetNode<RayCast2D>("RopeRay");
		ropeScene = ResourceLoader.Load<PackedScene>("res://scene/RopeSegment.tscn");
		hookScene = ResourceLoader.Load<PackedScene>("res://scene/Hook.tscn");
		world = GetParent().GetParent();
	}

	public override void _Process(float delta)
	{
		base._Process(delta);

		if (hero.currentRope == this)
		{
			if (!RopeExists())
			{
				if (Input.IsActionPressed("rope"))
				{
					// Holding for one second reaches full charge; for example, 0.5 s gives 0.5, so
					// the hook leaves at 10 toward the mouse.
					ropeCharge = Mathf.Min(ropeCharge + delta, 1);
				}
				else if (ropeCharge > 0)
				{
					hook = hookScene.Instance<Hook>();
					firePlayer.Play();
					hook.Position = hero.Position;
					hook.velocity = GetLocalMousePosition().Normalized() * MaxThrowSpeed * ropeCharge;
					hook.rope = this;
					// The hook is assigned first because BackAffixRope returns null without one;
					// this makes a segment from the hook to just above the hero.
					BackAffixRope(hero.Position, Vector2.Up);
					world.AddChild(hook);
					ropeCharge = 0;
				}

			}
		}

		if (!Input.IsActionPressed("slide"))
		{
			// Not sliding: friction rises by a tenth of its gap to the maximum, capped at 0.01 per
			// frame.
			ropeFriction += Mathf.Min(0.01f, (MaxRopeFriction - ropeFriction) / 10f);
		}
		else
		{
			// Sliding: friction closes a fifth of its gap each frame, heading to zero on the floor
			// or to the minimum in the air.
			var t = hero.IsOnFloor() ? 0f : MinRopeFriction;
			ropeFriction += (t - ropeFriction) / 5f;
		}
		Update();
	}

	public override void _PhysicsProcess(float delta)
	{
		base._PhysicsProcess(delta);

		if (RopeExists())
		{
			// Climb
			climbVelocity *= 0.9f;
			// The end segment points from the last anchor to the hero, so negating it gives the
			// way up the rope.
			var tangent = -EndSegment().Direction();
			var friction = ropeFriction;
			var length = RopeLength();
			// Only the upward part of the climb moves the hero along the rope. Whatever
			// MoveAndSlide leaves unused is retried straight up at three times its size, and the
			// allowed length shrinks by the climb.
			if (climbVelocity > 0.1f && !(hook == null || hook.retracting))
			{
				friction = 1f;
				var slideVelocity = tangent * climbVelocity;
				var upwardVelocity = slideVelocity.Project(Vector2.Up);
				var climb = upwardVelocity.Length() * tangent;
				var remain = hero.MoveAndSlide(climb, Vector2.Up, false, 4, Mathf.Deg2Rad(45f));
				hero.MoveAndSlide(Vector2.Up * (climb.Length() - remain.Length()) * 3f, Vector2.Up, false, 4, Mathf.Deg2Rad(45f));

				allowedLength -= climb.Length();
				EndSegment().b = hero.Position;
			}
			// The allowed length is brought down to the rope's length, but not below 100.
			if (allowedLength > length)
				allowedLength = Mathf.Max(length, 100f);

			// With slack on an affixed hook, velocity along the rope is cut by friction (fully
			// once past Hero.maxRopeLength), the hero is pulled by slack times friction, and the
			// remaining slack is paid out. For example, slack 10 at friction 0.9 adds 1 to
			// allowedLength.
			if (allowedLength < length)
			{
				var slack = (length - allowedLength);
				if (hook.affixed)
				{
					if (Hero.maxRopeLength < length) friction = 1f;
					hero.velocity -= hero.velocity.Project(tangent) * friction;
					hero.MoveAndSlide(tangent * slack * ropeFriction, Vector2.Up, false, 4, Mathf.Deg2Rad(45f));
					var r = slack * (1 - ropeFriction);
					allowedLength += r;
				}
				else if (Hero.maxRopeLength < length)
				{
					// A loose hook past the maximum length is dragged back by trimming the excess
					// off the hook end.
					RetractStart(length - Hero.maxRopeLength);
				}
			}
		}
	}

	/// <summary>
	/// Keeps the end on the hero, then unwraps an anchor whose cross-product sign matches the
	/// slipSign stored when it was made. Finally, it wraps a new anchor wherever the ray toward the
	/// last anchor hits something.
	/// </summary>
	public void UpdateRope()
	{
		if (RopeExists())
		{
			EndSegment().b = hero.Position;
			if (ropeSegments.Count > 1)
			{
				var angle = RopeEndAnchor().Direction().Cross(EndSegment().Direction());
				// A zero cross product gives sign 0, which never equals the nonzero slipSign, so
				// it does not unwrap.
				if (Mathf.Abs(Mathf.Sign(angle) - RopeEndAnchor().slipSign) < float.Epsilon)
					SlipRopeEnd();
			}
			if (ropeSegments.Count > 1)
			{
				var angle = -RopeStartAnchor().Direction().Cross(StartSegment().Direction());
				if (Mathf.Abs(Mathf.Sign(angle) - RopeStartAnchor().slipSign) < float.Epsilon)
					SlipRopeStart();
			}

			// Affix
			ropeRay.CastTo = EndSegment().a - hero.Position;
			// Forced so the hit reflects this call's positions.
			ropeRay.ForceRaycastUpdate();
			if (ropeRay.IsColliding())
			{
				AffixRope(ropeRay.GetCollisionPoint(), ropeRay.GetCollisionNormal());
			}
		}
	}

	/// <summary>
	/// With no attached or retracting hook, left and right push the hero horizontally. Otherwise
	/// they push along a rotation of the end segment's direction plus half a horizontal push. Climb
	/// builds climbVelocity up to Hero.maxClimbVelocity, which _PhysicsProcess spends.
	/// </summary>
	public void RopeControls()
	{
		if (!RopeExists() || (!hook.affixed && !hook.retracting))
		{
			if (Input.IsActionPressed("moveRight"))
				hero.velocity += V2(Hero.swingSpeed, 0f);
			if (Input.IsActionPressed("moveLeft"))
				hero.velocity -= V2(Hero.swingSpeed, 0f);
		}
		else
		{
			if (Input.IsActionPressed("moveRight"))
			{
				hero.velocity += EndSegment().Direction().Rotated(-90f) * Hero.swingSpeed;
				hero.velocity += V2(Hero.swingSpeed / 2, 0);
			}
			if (Input.IsActionPressed("moveLeft"))
			{
				hero.velocity += EndSegment().Direction().Rotated(90f) * Hero.swingSpeed;
				hero.velocity -= V2(Hero.swingSpeed / 2, 0);
			}

			if (Input.IsActionPressed("climb"))
			{
				// The animation is switched only once, so holding climb does not restart it every
				// frame.
				if (hero.handAnim.CurrentAnimation != "Climb")
				{
					hero.handAnim.CurrentAnimation = "Climb";
					hero.handAnim.PlaybackSpeed = 1.5f;
					hero.handAnim.Play();
				}

				climbVelocity += Hero.climbSpeed;
				if (climbVelocity >= Hero.maxClimbVelocity)
				{
					climbVelocity = Hero.maxClimbVelocity;
				}
			}
			else
			{
				// Reset climb animation
				if (hero.handAnim.CurrentAnimation == "Climb")
				{
					hero.handAnim.CurrentAnimation = "Grab";
					hero.handAnim.Seek(0);
				}
			}
		}
	}

	public bool RopeExists()
	{
		return ropeSegments.Any();
	}

	public Vector2 RopeStart()
	{
		return RopeExists() ? ropeSegments[0].a : hero.Position;
	}

	public RopeSegment StartSegment()
	{
		return RopeExists() ? ropeSegments.First() : null;
	}

	public RopeSegment RopeStartAnchor()
	{
		return ropeSegments.Count > 1 ? ropeSegments[1] : null;
	}

	public RopeSegment EndSegment()
	{
		return RopeExists() ? ropeSegments.Last() : null;
	}

	public RopeSegment RopeEndAnchor()
	{
		return ropeSegments.Count > 1 ? ropeSegments[ropeSegments.Count - 2] : null;
	}

	public float RopeLength()
	{
		return ropeSegments.Sum(s => s.Length());
	}

	/// <summary>
	/// Pulls the hook end in by amount, removing whole segments as needed. For example, segments of
	/// 30 and 50 with amount 40 drop the first and shorten the next by 10. Emptying the list drops
	/// the rope and ends the recursion.
	/// </summary>
	public void RetractStart(float amount)
	{
		if (RopeExists())
		{
			if (amount < StartSegment().Length())
				StartSegment().a += StartSegment().Direction() * amount;
			else
			{
				var remain = StartSegment().Length();
				SlipRopeStart();
				RetractStart(amount - remain);
			}
		}
	}

	/// <summary>
	/// The old first segment now starts at the anchor, frozen and slippable, and the new segment
	/// runs from the hook to it.
	/// </summary>
	public RopeSegment BackAffixRope(Vector2 anchor, Vector2 normal)
	{
		if (hook == null) return null;
		var position = anchor;
		// The anchor sits 2.5 units off the surface along its normal.
		position += normal * 2.5f;

		if (RopeExists())
		{
			var firstSegment = StartSegment();
			firstSegment.freeze = true;
			firstSegment.slippable = true;
			firstSegment.a = position;

			firstSegment.slipSign = Mathf.Sign(firstSegment.Direction().Cross(firstSegment.b + normal * 0.2f - position));
			// A zero sign becomes 1 so the unwrap test in UpdateRope can still match.
			if (firstSegment.slipSign == 0) firstSegment.slipSign = 1f;
		}
		else
		{
			// A new rope has length 0, so the allowed length starts at 100.
			allowedLength = Mathf.Max(RopeLength(), 100f);
		}

		var segment = ropeScene.Instance<RopeSegment>();
		segment.a = hook.Position;
		segment.b = position;

		ropeSegments.Insert(0, segment);
		// Deferred, so the segment is in the list now but joins the scene tree later.
		world.CallDeferred("add_child", segment);
		return segment;
	}

	/// <summary>
	/// Mirrors BackAffixRope at the hero end: the last segment is cut at the anchor, and a new one
	/// runs from the anchor to the hero.
	/// </summary>
	RopeSegment AffixRope(Vector2 anchor, Vector2 normal)
	{
		var position = anchor;
		position += normal * 2.5f;

		if (RopeExists())
		{
			var endSegment = EndSegment();
			endSegment.freeze = true;
			endSegment.slippable = true;
			endSegment.b = position;

			endSegment.slipSign = Mathf.Sign(endSegment.Direction().Cross(position + normal * 0.2f - endSegment.a));
			if (endSegment.slipSign == 0) endSegment.slipSign = 1f;
		}

		var segment = ropeScene.Instance<RopeSegment>();
		segment.a = position;
		segment.b = hero.Position;

		ropeSegments.Add(segment);
		world.CallDeferred("add_child", segment);
		return segment;
	}

	void SlipRopeStart()
	{
		StartSegment().QueueFree();
		ropeSegments.RemoveAt(0);

		if (RopeExists())
		{
			var firstSegment = StartSegment();
			firstSegment.freeze = false;
		}
		else
		{
			DropRope();
		}
	}

	void SlipRopeEnd()
	{
		EndSegment().QueueFree();
		ropeSegments.RemoveAt(ropeSegments.Count - 1);

		// Only reached with more than one segment, so an end segment remains to unfreeze.
		var endSegment = EndSegment();
		endSegment.freeze = false;
	}

	public void DropRope()
	{
		hook?.QueueFree();
		hook = null;
		ropeSegments.ForEach(s => s.QueueFree());
		ropeSegments.Clear();

		allowedLength = 0f;
	}

	public void HookHit(Hook hook, Vector2 collisionPosition, Vector2 collisionNormal)
	{
		BackAffixRope(collisionPosition, collisionNormal);
		// Set after BackAffixRope, overriding the 100 it may assign.
		allowedLength = Hero.maxRopeLength;
		this.hook.affixed = true;
		hitPlayer.Play();
	}

	public void Retract()
	{
		if (hook != null)
		{
			hook.retracting = true;
		}
	}

	public override void _Draw()
	{
		base._Draw();

		var mousePos = GetLocalMousePosition();
		var mouseDir = mousePos.Normalized();
		if (ropeCharge > 0f)
		{
			// The shaft starts 20 units toward the mouse and is (charge + 0.5) * 40 long, which is
			// 60 at full charge. Each line is drawn wide in black first and narrower on top.
			var start = mouseDir * 20f;
			var end = start + mouseDir * (ropeCharge + 0.5f) * 40f;
			DrawLine(start, end, Colors.Black, 4);
			DrawLine(end + mouseDir * 4f, end + mouseDir.Rotated(35f) * (15 + 5 * ropeCharge), Colors.Black, 5);
			DrawLine(end + mouseDir * 4f, end + mouseDir.Rotated(-35f) * (15 + 5 * ropeCharge), Colors.Black, 5);
			DrawLine(start, end, C(0.8f, 0.8f, 1.0f), 2);
			DrawLine(end + mouseDir * 4f, end + mouseDir.Rotated(35f) * (15 + 5 * ropeCharge), C(0.8f, 0.8f, 1.0f), 3);
			DrawLine(end + mouseDir * 4f, end + mouseDir.Rotated(-35f) * (15 + 5 * ropeCharge), C(0.8f, 0.8f, 1.0f), 3);
		}
	}
}
