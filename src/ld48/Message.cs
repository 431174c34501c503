/*
 * Shows one centred line of text that fades over four seconds, since intensity drops 0.25 per
 * second. A non-simple message also fades a full-screen colour. When it ends it calls its
 * receiver's Next, which chains MessageArea's follow-up messages, and then frees itself.
 */
using Godot;
using ld48;

public class Message : Node2D
{
    private float intensity = 1;
    private ColorRect color;
    private Label label;
    
    public string message;
    public bool simple;
    
    private float initialDelay;

    public MessageArea receiver;

    public override void _Ready()
    {
        base._Ready();
        Node canvas = GetNode("Canvas");
        color = canvas.GetNode<ColorRect>("ColorRect");

        // A simple message frees its colour rect here, which is why _Process only touches the rect
        // when simple is false.
        if (simple) color.QueueFree();
    }

    public override void _Process(float delta)
    {
        base._Process(delta);
        intensity -= delta * 0.25f;
        if (!simple) color.Color = Extensions.C(intensity).Alpha(simple ? 0 : intensity);
        if (intensity <= 0)
        {
            receiver?.Next();
            QueueFree();
        }
        Update();
    }

    public override void _Draw()
    {
        base._Draw();
        Vector2 textSize = Game.alert.GetStringSize(message);
        DrawString(
            Game.alert, 
            GetViewportRect().Size / 2 + GetViewportRect().Position - textSize / 2 + Extensions.V2(0, Game.horror.GetAscent()),
            message,
            Extensions.C(Extensions.Clamp(1 - intensity * intensity, 0, 1)).Alpha(intensity)
        );
    }
}
