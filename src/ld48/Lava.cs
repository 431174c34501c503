/*
 * Makes the drawn lava polygon lethal: an Area2D with the same points sends body_entered to
 * Hero.Lava, so Hero.instance must already be set here.
 */
using Godot;

public class Lava : Polygon2D
{
    public override void _Ready()
    {
        base._Ready();
        Area2D area = new Area2D();
        AddChild(area);
        CollisionPolygon2D col = new CollisionPolygon2D();
        col.Polygon = Polygon;
        area.AddChild(col);
        area.Connect("body_entered", Hero.instance, "Lava");
    }
}
