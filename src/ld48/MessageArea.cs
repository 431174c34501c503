/*
 * Trigger zone that shows its message the first time a living hero enters, passing itself as the
 * receiver. When that message ends, Next shows the first remaining follow-up, sets the hero
 * falling, retracts the rope, and swaps in the next dialogue sound with lower pitch and volume.
 * Once the follow-ups are used up, an area that had some starts a five-second countdown to a
 * closing message.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using ld48;

public class MessageArea : Node2D
{
    [Export]
    private string message;

    [Export]
    private bool flash;

    [Export]
    private AudioStreamSample sample;

    [Export]
    private string[] messagesAfter;
    private List<string> nextMessages;

    private float creditsDelay = 5;

    private AudioStreamPlayer2D player;

    private bool seen;

    private PackedScene lastMessageScene;

    /// <summary>
    /// Static, so all areas share one list, loaded by whichever area becomes ready first.
    /// </summary>
    private static List<AudioStreamSample> sounds;
    
    private int soundI;

    public override void _Ready()
    {
        base._Ready();
        lastMessageScene = ResourceLoader.Load<PackedScene>("res://scene/SilentMessage.tscn");

        if (sounds == null)
        {
            sounds = new List<AudioStreamSample>()
            {
                ResourceLoader.Load<AudioStreamSample>("res://resources/dialogue1.wav"),
                ResourceLoader.Load<AudioStreamSample>("res://resources/dialogue2.wav"),
                ResourceLoader.Load<AudioStreamSample>("res://resources/dialogue3.wav"),
                ResourceLoader.Load<AudioStreamSample>("res://resources/dialogue4.wav"),
                ResourceLoader.Load<AudioStreamSample>("res://resources/dialogue4.wav"),
                ResourceLoader.Load<AudioStreamSample>("res://resources/dialogue5.wav"),
                ResourceLoader.Load<AudioStreamSample>("res://resources/dialogue6.wav")
            };
        }

        player = GetNode<AudioStreamPlayer2D>("Player");
        player.Stream = sample;

        // Areas without follow-ups get an empty list so Next can check it.
        if (messagesAfter != null)
        {
            nextMessages = messagesAfter.ToList();
        }
        else
        {
            nextMessages = new List<string>();
        }
    }

    private bool goToCredits;

    public override void _Process(float delta)
    {
        base._Process(delta);
        if (goToCredits)
        {
            if (creditsDelay > 0)
            {
                creditsDelay -= delta;
                // The closing message is added only on the frame the countdown crosses zero;
                // afterwards creditsDelay is no longer above 0.
                if (creditsDelay <= 0)
                {
                    SilentMessage m = lastMessageScene.Instance<SilentMessage>();
                    m.message = "Thanks for playing.";
                    GetTree().Root.GetNode("Game").GetNode("UI").AddChild(m);
                }
            }
        }
    }

    public void Entered(Node body)
    {
        Hero h = body as Hero;
        if (h != null)
        {
            // seen limits each area to a single showing, and a dead hero triggers nothing.
            if (!seen && Hero.hp > 0)
            {
                seen = true;
                Hero.instance.Toast(message, flash, this);
                player.Play(0);
            }
        }
    }

    public void Exited(Node body)
    {
        Hero h = body as Hero;
        if (h != null)
        {
        }
    }

    public void Next()
    {
        if (nextMessages.Any())
        {
            Hero.instance.falling = true;
            Hero.instance.Toast(nextMessages.First(), flash, this);
            // Toast has already started the player, so the stream set here is heard with the
            // following message. soundI then wraps around the seven entries.
            Hero.instance.player.Stream = sounds[soundI];
            Hero.instance.currentRope.Retract();
            soundI++;
            soundI %= sounds.Count;
            Hero.instance.player.PitchScale -= 0.03f;
            Hero.instance.player.VolumeDb -= 0.5f;
            nextMessages.RemoveAt(0);
        }
        else if (messagesAfter != null && messagesAfter.Any())
        {
            goToCredits = true;
        }
    }
}
