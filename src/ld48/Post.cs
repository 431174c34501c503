/*
 * Passes the exported texture to its shader as fuzz, once at startup.
 */
using Godot;

public class Post : ColorRect
{
    [Export]
    private Texture texture;

    public override void _Ready()
    {
        base._Ready();
        (Material as ShaderMaterial).SetShaderParam("fuzz", texture);
    }
}
