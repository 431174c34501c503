/*
 * Turns every Polygon2D child of the Rocks node into a solid shape by adding a CollisionPolygon2D
 * with the same points to this static body. Each shape is placed at its polygon's position.
 * Children that are not Polygon2D are skipped.
 */
using Godot;

public class CaveSimple : StaticBody2D
{
    public override void _Ready()
    {
        base._Ready();
        foreach (object o in GetNode("Rocks").GetChildren())
        {
            Polygon2D poly = o as Polygon2D;
            if (poly != null)
            {
                CollisionPolygon2D col = new CollisionPolygon2D()
                {
                    Polygon = poly.Polygon
                };
                AddChild(col);
                col.Position = poly.Position;
            }
        }
    }
}
