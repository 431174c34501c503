/*
 * Pause menu actions. Restart and Continue both remove the menu and unpause; Restart also kills
 * the hero, which respawns at the last save.
 */
using Godot;
using ld48;

public class Menu : Node2D
{
    private PackedScene gameScene;

    public override void _Ready()
    {
        base._Ready();
        gameScene = ResourceLoader.Load<PackedScene>("res://scene/Game.tscn");
    }

    public void Restart()
    {
        // QueueFree only frees the menu at the end of the frame, so the lines after it still run.
        QueueFree();
        GetTree().Paused = false;
        Hero.instance.Hit(5000);
    }

    public void Continue()
    {
        QueueFree();
        GetTree().Paused = false;
    }

    public void Exit()
    {
        GetTree().Quit();
    }
}
