using Godot;
using ld48;

public class Game : Node2D
{
    public static DynamicFont horror;
    public static DynamicFont font;
    public static DynamicFont bigFont;
    public static DynamicFont alert;

    private PackedScene menuScene;

    public override void _Ready()
    {
        base._Ready();
        menuScene = ResourceLoader.Load<PackedScene>("res://scene/Menu.tscn");

        font = new DynamicFont();
        (font as DynamicFont).FontData = ResourceLoader.Load<DynamicFontData>("res://resources/upheaval.ttf");
        (font as DynamicFont).Size = 16;
        (font as DynamicFont).UseFilter = false;
        (font as DynamicFont).UseMipmaps = false;

        bigFont = new DynamicFont();
        (bigFont as DynamicFont).FontData = ResourceLoader.Load<DynamicFontData>("res://resources/upheaval.ttf");
        (bigFont as DynamicFont).Size = 64;
        (bigFont as DynamicFont).UseFilter = false;
        (bigFont as DynamicFont).UseMipmaps = false;
        (bigFont as DynamicFont).OutlineColor = Colors.Black;
        (bigFont as DynamicFont).OutlineSize = 2;

        horror = new DynamicFont();
        (horror as DynamicFont).FontData = ResourceLoader.Load<DynamicFontData>("res://resources/angst.ttf");
        (horror as DynamicFont).Size = 64;
        (horror as DynamicFont).UseFilter = true;
        (horror as DynamicFont).UseMipmaps = true;

        alert = new DynamicFont();
        (alert as DynamicFont).FontData = ResourceLoader.Load<DynamicFontData>("res://resources/alert.ttf");
        (alert as DynamicFont).Size = 64;
        (alert as DynamicFont).UseFilter = true;
        (alert as DynamicFont).UseMipmaps = true;
    }

    public override void _Process(float delta)
    {
        base._Process(delta);
        if (Input.IsActionPressed("exit"))
        {
            AddChild(menuScene.Instance());
            GetTree().Paused = true;
        }
    }
}
