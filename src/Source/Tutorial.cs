/*
 * Shows the exported texture in an overlay. After a 10-second delay, it fades toward visible while
 * a Hero is inside and toward hidden otherwise, closing a tenth of the gap each frame.
 */
using Godot;
using static ld48.Extensions;

public class Tutorial : Node2D
{
	[Export()] Texture texture;
	TextureRect texRect;
	bool show;
	float alpha;
	private float initialDelay;

	public override void _Ready()
	{
		base._Ready();
		texRect = GetNode("CanvasLayer").GetNode<TextureRect>("TextureRect");
		texRect.Texture = texture;
	}

	public override void _Process(float delta)
	{
		base._Process(delta);
		if (initialDelay < 10f)
		{
			initialDelay += delta;
		}
		else
		{
			if (show)
				alpha += (1 - alpha) / 10f;
			else
				alpha += (0 - alpha) / 10f;
		}
		texRect.Modulate = Colors.White.Alpha(alpha);
	}

	public void Entered(Godot.Node body)
	{
		// Other bodies are ignored.
		var hero = body as Hero;
		if (hero != null)
		{
			show = true;
		}
	}

	public void Exited(Godot.Node body)
	{
		var hero = body as Hero;
		if (hero != null)
		{
			show = false;
		}
	}
}
