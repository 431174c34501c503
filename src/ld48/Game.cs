/*
 * Root game node. On ready it loads the menu scene and fills four static fonts, which other
 * scripts such as Message draw with; those fields stay null until this runs. Each frame, the exit
 * action adds a menu instance and pauses the tree.
 */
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
        font.FontData = ResourceLoader.Load<DynamicFontData>("res://resources/upheaval.ttf");
        font.Size = 16;
        // Filtering and mipmaps are off for the two Upheaval fonts so their glyphs keep hard pixel
        // edges.
        font.UseFilter = false;
        font.UseMipmaps = false;

        bigFont = new DynamicFont();
        bigFont.FontData = ResourceLoader.Load<DynamicFontData>("res://resources/upheaval.ttf");
        bigFont.Size = 64;
        bigFont.UseFilter = false;
        bigFont.UseMipmaps = false;
        bigFont.OutlineColor = Colors.Black;
        bigFont.OutlineSize = 2;

        horror = new DynamicFont();
        horror.FontData = ResourceLoader.Load<DynamicFontData>("res://resources/angst.ttf");
        horror.Size = 64;
        horror.UseFilter = true;
        horror.UseMipmaps = true;

        alert = new DynamicFont();
        alert.FontData = ResourceLoader.Load<DynamicFontData>("res://resources/alert.ttf");
        alert.Size = 64;
        alert.UseFilter = true;
        alert.UseMipmaps = true;
    }

    public override void _Process(float delta)
    {
        base._Process(delta);
        // Pausing the tree stops paused-aware nodes until Menu's Continue or Restart unpauses it.
        if (Input.IsActionPressed("exit"))
        {
            AddChild(menuScene.Instance());
            GetTree().Paused = true;
        }
    }
}
