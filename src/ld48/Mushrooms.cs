/*
 * Save point. When the hero enters, particles start, inSave makes Hero heal quickly to full, and
 * lastSave records this spot as the respawn position. Leaving clears inSave but keeps lastSave.
 */
using Godot;

public class Mushrooms : Node2D
{
    private Particles2D particles;

    public override void _Ready()
    {
        base._Ready();
        particles = GetNode<Particles2D>("Particles");
    }

    public void Entered(Node body)
    {
        Hero h = body as Hero;
        if (h != null)
        {
            particles.Emitting = true;
            h.inSave = true;
            h.lastSave = this;
        }
    }

    public void Exited(Node body)
    {
        Hero h = body as Hero;
        if (h != null)
        {
            particles.Emitting = false;
            h.inSave = false;
        }
    }
}
