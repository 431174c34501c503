/*
 * Stores one straight rope piece from a to b and redraws it every frame as two antialiased lines,
 * 3 and 1 wide, with Direction and Length measured from a to b.
 */
using Godot;
using static ld48.Extensions;

public class RopeSegment : Node2D
{
	public Vector2 a, b;
	public bool slippable = true, freeze = false;
	public bool frozen = false;
	public float slipSign = 0f;

	public override void _Process(float delta)
	{
		base._Process(delta);
		Update();
		frozen = freeze;
	}

	public override void _Draw()
	{
		base._Draw();
		DrawLine(a, b, C(0.05f, 0.05f, 0.1f), 3, true);
		DrawLine(a, b, C(0.2f, 0.2f, 0.3f), 1, true);
	}

	public Vector2 Direction()
	{
		return (b - a).Normalized();
	}

	public float Length()
	{
		return (b - a).Length();
	}
}
