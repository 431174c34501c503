/*
 * Static body that carries an exported array of polygon points.
 */
using Godot;

public class PolyRock : StaticBody2D
{
    [Export]
    public Vector2[] polygon;
}
