/*
 * Drives the player body. Each physics tick it either walks and jumps on the floor, or applies
 * gravity and hands control to the active rope in the air. It then applies friction and a speed
 * cap and moves in 60 slices, turning hard impacts into damage. Each frame it regenerates the
 * static hp, fades out and respawns at the last mushroom save on death, and sets the screen tint
 * through PixelCamera.fadeColor. Other scripts reach it through the static instance.
 */
using Godot;
using ld48;

public class Hero : KinematicBody2D
{
    public static Hero instance;

    private static readonly float runSpeed = 10;
    private static readonly float jumpSpeed = 150;
    public static readonly float swingSpeed = 2.5f;
    private static readonly Vector2 gravity = new Vector2(0, 12);
    private static readonly Vector2 minSpeed = new Vector2(-1600, -1600);
    private static readonly Vector2 maxSpeed = new Vector2(1600, 1600);
    private static readonly Vector2 groundFriction = new Vector2(0.1f, 0.02f);
    private static readonly Vector2 airFriction = new Vector2(0.0001f, 0.0001f);
    private static readonly float healSpeed = 0.2f;
    private static readonly float healDelay = 4;
    /// <summary>
    /// Seconds before natural healing resumes after a hit. Hit sets it, _Process counts it down,
    /// and a save clears it.
    /// </summary>
    private float healPause = 0;
    public static readonly float climbSpeed = 40;
    public static readonly float maxClimbVelocity = 20;
    public static readonly float maxRopeLength = 1500;
    public bool inSave;
    public Mushrooms lastSave;

    public Vector2 velocity = Vector2.Zero;

    private bool facingLeft;

    private static readonly Vector2 snap = new Vector2(0, 16);

    /// <summary>
    /// Static health, shared with Heart and MessageArea. 3 is full, and a lethal Hit sets -1.
    /// </summary>
    public static float hp = 3;
    private float screenFade = 1;
    private Color hitColor;
    private float hitIntensity;
    private Camera2D camera;
    private Sprite sprite;
    private ColorRect post;

    private RopeController leftRope;
    private RopeController rightRope;
    public RopeController currentRope;
    
    private Node2D draw;
    private AnimationPlayer feetAnim;
    public AnimationPlayer handAnim;

    private Sprite rightHand;

    private bool grabbing;

    public bool falling;
    private float fallingRot;
    public bool done;

    private PackedScene messageScene;

    public AudioStreamPlayer2D player;
    public AudioStreamPlayer2D hurtPlayer;

    public override void _Ready()
    {
        base._Ready();
        instance = this;
        player = GetNode<AudioStreamPlayer2D>("Player");
        hurtPlayer = GetNode<AudioStreamPlayer2D>("HurtPlayer");
        messageScene = ResourceLoader.Load<PackedScene>("res://scene/Message.tscn");
        camera = GetTree().Root.GetNode("Game").GetNode<PixelCamera>("PixelCamera");
        post = GetTree().Root.GetNode("Game").GetNode("Over").GetNode<ColorRect>("Post");
        leftRope = GetNode<RopeController>("LeftRope");
        rightRope = GetNode<RopeController>("RightRope");
        currentRope = leftRope;
        leftRope.hero = this;
        rightRope.hero = this;
        draw = GetNode<Node2D>("Draw");
        feetAnim = GetNode<AnimationPlayer>("FeetAnim");
        handAnim = GetNode<AnimationPlayer>("HandAnim");
        sprite = draw.GetNode<Sprite>("Sprite");
        rightHand = draw.GetNode<Sprite>("RightHand");
    }

    public override void _Process(float delta)
    {
        base._Process(delta);

        hitIntensity *= 0.9f;
        sprite.Modulate = Extensions.Mix(Colors.White, hitColor, hitIntensity);

        if (Input.IsActionJustPressed("drop"))
        {
            currentRope.Retract();
        }

        // Natural healing only refills the partly used heart. With hp 1.4 the cap is 2, while a
        // whole value such as 2, 0 or -1 caps at itself and gains nothing.
        float maxHp = Mathf.Ceil(hp);

        if (inSave)
        {
            // Inside a save, healing runs three times faster, at 0.6 per second, up to the full 3.
            hp += delta * healSpeed * 3;
            hp = hp > 3 ? 3 : hp;
            healPause = 0;
        }
        else
        {
            if (healPause > 0)
            {
                healPause -= delta;
                healPause = healPause <= 0 ? 0 : healPause;
            }
            else
            {
                hp += delta * healSpeed;
                hp = hp > maxHp ? maxHp : hp;
            }
        }

        if (done)
        {
            screenFade *= 0.95f;
        }
        else
        {
            if (hp <= 0)
            {
                // The fade loses 5% per frame, so it reaches 0.05 after 59 frames. At that point
                // the hero respawns at the last save or the origin, both ropes drop, and hp and
                // fade reset.
                screenFade *= 0.95f;
                if (screenFade <= 0.05f)
                {
                    if (lastSave != null)
                    {
                        Position = lastSave.Position;
                    }
                    else
                    {
                        Position = Vector2.Zero;
                    }

                    leftRope.DropRope();
                    rightRope.DropRope();
                    hp = 3;
                    screenFade = 1;

                    GD.Print("Resurrect");
                    Toast("WAKE UP", true);
                }
            }
        }

        // The tint's alpha is the larger of the death fade (1 - screenFade) and a quarter of the
        // hit intensity, so a fresh hit gives 0.25 and a finished death nearly 1.
        PixelCamera.fadeColor = (hitColor * hitIntensity * screenFade)
            .Alpha(
                Extensions.Clamp(
                    Mathf.Max(
                        1 - screenFade,
                        hitIntensity * 0.25f
                    ),
                    0, 1
                )
            );
    }

    /// <summary>
    /// Adds a Message under Game/UI and plays this hero's player. flash false makes the message
    /// simple, and receiver, when given, gets Next when the message ends.
    /// </summary>
    public void Toast(string text, bool flash, MessageArea receiver = null)
    {
        Message m = messageScene.Instance<Message>();
        m.message = text;
        m.simple = !flash;
        m.receiver = receiver;
        GetTree().Root.GetNode("Game").GetNode("UI").AddChild(m);
        player.Play(0);
    }

    public override void _PhysicsProcess(float delta)
    {
        base._PhysicsProcess(delta);
        bool jumping = false;
        if (IsOnFloor())
        {
            // On the floor, the drawing turns 1/30 of the way per tick toward an angle taken from
            // the floor normal.
            draw.Rotation += (Mathf.Pi / 2 + Extensions.Clamp(GetFloorNormal().Angle(), -Mathf.Pi - Mathf.Pi / 10, -Mathf.Pi / 2 - Mathf.Pi / 10) - draw.Rotation) / 30;
            draw.Rotation = Extensions.Clamp(draw.Rotation, -10, 10);
            handAnim.CurrentAnimation = "Walk";
            feetAnim.CurrentAnimation = "Walk";
            if (Input.IsActionPressed("moveRight"))
            {
                velocity += Extensions.V2(runSpeed, 0);
                facingLeft = false;
                feetAnim.Play();
                handAnim.Play();
            }
            if (Input.IsActionPressed("moveLeft"))
            {
                velocity -= Extensions.V2(runSpeed, 0);
                facingLeft = true;
                feetAnim.Play();
                handAnim.Play();
            }

            // The walk animations run at |velocity.x| / 1600 * 20, so 80 gives normal speed. Below
            // that they ease to rest: positions under 1 shrink 10% per tick, and later ones move a
            // tenth of the way back to 1.
            feetAnim.PlaybackSpeed = Mathf.Abs(velocity.x) / maxSpeed.x * 20;
            handAnim.PlaybackSpeed = Mathf.Abs(velocity.x) / maxSpeed.x * 20;
            if (feetAnim.PlaybackSpeed < 1)
            {
                if (feetAnim.CurrentAnimationPosition < 1)
                {
                    feetAnim.Seek(feetAnim.CurrentAnimationPosition * 0.9f);
                }
                else
                {
                    feetAnim.Seek(feetAnim.CurrentAnimationPosition + (1 - feetAnim.CurrentAnimationPosition) / 10);
                }

                if (handAnim.CurrentAnimationPosition < 1)
                {
                    handAnim.Seek(handAnim.CurrentAnimationPosition * 0.9f);
                }
                else
                {
                    handAnim.Seek(handAnim.CurrentAnimationPosition + (1 - handAnim.CurrentAnimationPosition) / 10);
                }
            }

            if (currentRope.RopeExists())
            {
                if (Input.IsActionPressed("climb"))
                {
                    // Each press adds 40, which already exceeds the cap of 20, so holding climb
                    // keeps the rope at the cap.
                    currentRope.climbVelocity += climbSpeed;
                    if (currentRope.climbVelocity >= maxClimbVelocity)
                    {
                        currentRope.climbVelocity = maxClimbVelocity;
                    }
                }
            }
            // A fresh climb press also jumps, subtracting 150 along the body's rotated up axis.
            // jumping makes the move below skip the floor snap that would pull the hero back.
            if (Input.IsActionJustPressed("climb"))
            {
                velocity -= Extensions.V2(0, jumpSpeed).Rotated(Rotation);
                jumping = true;
            }

            // Clearing grabbing lets the Grab animation start again on the next airborne stretch.
            grabbing = false;
            rightHand.ZIndex = 1;
        }
        else
        {
            feetAnim.CurrentAnimation = "Walk";
            feetAnim.Seek(feetAnim.CurrentAnimationPosition * 0.9f);

            if (currentRope.RopeExists())
            {
                rightHand.ZIndex = 0;
                if (handAnim.CurrentAnimation != "Grab" && !grabbing)
                {
                    grabbing = true;
                    handAnim.CurrentAnimation = "Grab";
                    handAnim.PlaybackSpeed = 5;
                    handAnim.Play();
                }

                // In the air, the drawing leans 1/45 of the way per tick toward the direction of
                // the rope's end segment.
                draw.Rotation += (Extensions.Clamp(currentRope.EndSegment().Direction().Angle(), Mathf.Pi / 2 + Mathf.Pi / 10, Mathf.Pi + Mathf.Pi / 2 - Mathf.Pi / 10) - Mathf.Pi / 2 - draw.Rotation) / 45;
                draw.Rotation = Extensions.Clamp(draw.Rotation, -5, 5);
            }
            else
            {
                grabbing = false;
                handAnim.CurrentAnimation = "Walk";
                handAnim.Seek(handAnim.CurrentAnimationPosition * 0.9f);

                draw.Rotation += (0 - draw.Rotation) / 45;
                draw.Rotation = Extensions.Clamp(draw.Rotation, -5, 5);
            }

            velocity += gravity;

            currentRope.RopeControls();
        }

        draw.Scale = facingLeft ? Extensions.V2(-1, 1) : Vector2.One;
        

        if (IsOnFloor())
        {
            // On the floor, velocity.x keeps 90% and velocity.y keeps 98% per tick; in the air,
            // each keeps 99.99%.
            velocity *= Extensions.V2(1) - groundFriction;
        }
        else
        {
            velocity *= Extensions.V2(1) - airFriction;
        }

        velocity = velocity.Clamp(minSpeed, maxSpeed);

        if (!jumping)
        {
            // MoveAndSlideWithSnap scales by the physics step. So 60 calls with a sixtieth of the
            // velocity cover the same distance as one call, while reading collisions and updating
            // both ropes after every slice.
            int iterations = 60;

            Vector2 previousVelocity = velocity.Copy();
            Vector2 v = velocity / iterations;
            for (int i = 0; i < iterations; i++)
            {
                v = MoveAndSlideWithSnap(
                    v, 
                    snap,
                    Vector2.Up, 
                    true, 
                    4, 
                    Mathf.Epsilon,
                    true
                );
                int collisions = GetSlideCount();
                for (int index = 0; index < collisions; index++)
                {
                    KinematicCollision2D collision = GetSlideCollision(index);

                    if (previousVelocity.Length() > 10)
                    {
                        // Impact is the cosine toward the surface plus 0.5, times the speed.
                        // Head-on at 800 gives 1200 and Hit(7); at 45 degrees it gives 966 and
                        // Hit(4.66); sliding along a surface at 800 gives 400 and no damage.
                        float impact = (previousVelocity.Normalized().Dot(-collision.Normal) + 0.5f) * previousVelocity.Length();
                        if (impact > 500)
                        {
                            Hit((impact - 500) / 100);
                        }
                    }
                }
                previousVelocity = v * iterations;
                leftRope.UpdateRope();
                rightRope.UpdateRope();
            }
            velocity = v * iterations;
        }
        else
        {
            // A jump moves once with no snap so the hero can leave the floor.
            velocity = MoveAndSlideWithSnap(
                velocity, 
                Vector2.Zero,
                Vector2.Up, 
                true, 
                4, 
                Mathf.Pi / 4,
                true
            );
        }

        float fade = Extensions.InvLerp(Position.y, 0, 20000);

        camera.Position = Position;

        (post.Material as ShaderMaterial)?.SetShaderParam("lightPosition", Position);
        (post.Material as ShaderMaterial)?.SetShaderParam("depth", fade);
        (post.Material as ShaderMaterial)?.SetShaderParam("tintColor", Godot.Color.FromHsv(fade, 0.2f * fade, 1, 1));
        
        // While falling is set (by MessageArea.Next), the drawing spins at 0.2 radians per second
        // and overrides the lean set above.
        if (falling)
        {
            fallingRot += delta * 0.2f;
            draw.Rotation = fallingRot;
        }
    }

    /// <summary>
    /// Blows under 0.3 are ignored. hp drops by half the power, and healing waits 2 seconds per
    /// unit of power: Hit(2) costs 1 hp and pauses healing 4 seconds. Menu.Restart forces death
    /// with Hit(5000).
    /// </summary>
    public void Hit(float power)
    {
        if (power < 0.3f) return;

        hurtPlayer.Play(0);

        if (hp > 0)
        {
            hp -= power * 0.5f;
            if (hp <= 0) hp = -1;

            healPause = power * 0.5f * healDelay;

            hitIntensity = 1;
            hitColor = Godot.Colors.Red;
        }
    }

    /// <summary>
    /// Body-entered handler wired up by Lava; other bodies are ignored. Setting hp to 0 starts the
    /// death fade in _Process.
    /// </summary>
    public void Lava(Node body)
    {
        if (body == this)
        {
            hurtPlayer.Play(0);
            hp = 0;
            velocity = Extensions.V2(velocity.x, -200);
        }
    }
}
