/*
 * Fades the overlay rect and a centered message in as intensity grows by one per second, then
 * quits with code -1 after 50 seconds.
 */
using Godot;
using static ld48.Extensions;

public class SilentMessage : Node2D
{
	ColorRect color;
	Label label;
	public string message;
	private float initialDelay;

	public override void _Ready()
	{
		base._Ready();
		var canvas = GetNode("Canvas");
		color = canvas.GetNode<ColorRect>("ColorRect");
	}

	float intensity = 0f;
	public override void _Process(float delta)
	{
		base._Process(delta);
		color.Color = C(0f).Alpha(Mathf.Max(0f, intensity));
		intensity += delta;
		if (intensity >= 50f)
		{
			GetTree().Quit(-1);
		}
		Update();
	}

	public override void _Draw()
	{
		base._Draw();
		var size = Game.bigFont.GetStringSize(message);
		// The ascent is added because text is drawn from its baseline, so the text box ends up
		// centered.
		DrawString(Game.bigFont, GetViewportRect().Size / 2f + GetViewportRect().Position - size / 2f + V2(0, Game.bigFont.GetAscent()), message, C(1f).Alpha(intensity));
	}

}
