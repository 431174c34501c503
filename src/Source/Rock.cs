/*
 * Layers two inset copies of the rock's own outline over it, each vertex pulled toward the mean of
 * all vertices by 10 and then 50 units, each copy with its own color value.
 */
using Godot;
using System.Linq;
using static ld48.Extensions;

public class Rock : Polygon2D
{
	public override void _Ready()
	{
		base._Ready();
		Color = C(0.4f);
		var c1 = new Polygon2D();
		var center = V2(Polygon.Average(v => v.x), Polygon.Average(v => v.y));
		c1.Polygon = Polygon.Select(v => v.MoveToward(center, 10f)).ToArray();
		c1.Color = C(0.5f);
		AddChild(c1);
		var c2 = new Polygon2D();
		c2.Polygon = Polygon.Select(v => v.MoveToward(center, 50f)).ToArray();
		c2.Color = C(0.6f);
		AddChild(c2);
	}
}
