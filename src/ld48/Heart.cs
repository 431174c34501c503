/*
 * Draws one heart of the health bar, placed 70 pixels apart by its index. Each frame it fills from
 * the bottom according to how much of the static Hero.hp falls within its unit.
 */
using Godot;
using ld48;

public class Heart : Node2D
{
    [Export]
    private int index;
    
    private Sprite fillSprite;

    public override void _Ready()
    {
        base._Ready();
        fillSprite = GetNode<Sprite>("Fill");
        Position = Extensions.V2(80 + index * 70, 80);
    }

    public override void _Process(float delta)
    {
        base._Process(delta);
        // For example, with hp 1.5 and index 1, f is 0.5 and h is 16, so the bottom 16 pixel rows
        // show, shifted down 8 to stay bottom-aligned.
        float f = Extensions.Clamp(Hero.hp - index, 0, 1);
        float h = Mathf.Lerp(0, 32, f);
        fillSprite.RegionRect = new Rect2(0, 32 - h, 32, h);
        fillSprite.Position = Extensions.V2(0, (32 - h) / 2);
    }
}
