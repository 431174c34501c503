// One short test a job of ../shared/JOBS.md, through Game.tscn as the example builds and runs it.
using System.Linq;
using Godot;
using ld48.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    private readonly Host host = new Host();
    /// <summary>
    /// Hero.instance is static, so all tests in the process share it. The assembly attribute above
    /// stops tests from running at the same time, so one test's scene cannot replace the hero that
    /// another test is reading.
    /// </summary>
    private static Hero Hero => Hero.instance;
    private RopeController Rope => Hero.currentRope;

    /// <summary>
    /// Starts at host.Game and takes one child name per step through GetNode, which only matches
    /// direct children. A missing name in the middle makes the next step call GetNode on null and
    /// throw. A missing last name gives null.
    /// </summary>
    private T Find<T>(params string[] path) where T : Node => (T)path.Aggregate(host.Game, (node, name) => node.GetNode(name));

    // The hook stuck under the overhang at about (343, -400), the hero hanging still below it.
    private void Hang()
    {
        host.Frames(30);
        host.Aim(200, -300);
        host.Hold(new[] { "rope" }, 60);
        host.Frames(50);
        // Puts the hero straight below the hook at y -100 with no speed, so the next 60 frames
        // start from a known spot and speed.
        Hero.Position = new Vector2(Rope.hook.Position.x, -100);
        Hero.velocity = Vector2.Zero;
        host.Frames(60);
    }

    [Fact]
    public void Job01_StartLoadsGameAndEveryPartReadies()
    {
        // The four fonts must already be loaded at sizes 16, 64, 64 and 64 before the test runs
        // any frames.
        Assert.Equal(new[] { 16, 64, 64, 64 }, new[] { Game.font.Size, Game.bigFont.Size, Game.horror.Size, Game.alert.Size });
        Assert.Same(Hero, host.Game.GetNode("Hero"));
        Post post = Find<Post>("Over", "Post");
        var shader = (ShaderMaterial)post.Material;
        Assert.Equal(new Vector2(1024, 768), post.RectSize);
        Assert.NotNull(shader.GetShaderParam("fuzz"));
        // Setting Size emits size_changed from the stub's Viewport, so the next two asserts check
        // that Fade and the shader's viewportSize follow a resize to 640x480.
        host.Tree.Root.Size = new Vector2(640, 480);
        Assert.Equal(new Vector2(640, 480), Find<ColorRect>("UI", "Fade").RectSize);
        Assert.Equal(new Vector2(640, 480), shader.GetShaderParam("viewportSize"));
        // There are three hearts, 70 apart, starting at x 80.
        Assert.Equal(new[] { 80f, 150f, 220f }, host.Game.GetNode("UI").GetChildren().OfType<Heart>().Select(h => h.Position.x));
        Assert.Equal(5, host.Game.GetNode("CaveSimple").GetChildren().OfType<CollisionPolygon2D>().Count());
        // Each Rock under CaveSimple/Rocks must have exactly two children.
        Assert.All(Find<Node>("CaveSimple", "Rocks").GetChildren().OfType<Rock>(), r => Assert.Equal(2, r.GetChildren().Count));
        Assert.True(Find<CollisionPolygon2D>("Cave", "LeftWall").Polygon.Length > 100);
        Assert.Single(Find<Lava>("Lava").GetChildren().OfType<Area2D>());
    }

    [Fact]
    public void Job02_WalkTurnJumpLandAndFallNoFasterThanTheClamp()
    {
        host.Frames(30);
        Assert.True(Hero.IsOnFloor());
        // Precision 0 rounds both values to whole numbers, so the hero only has to rest at about y
        // 16.
        Assert.Equal(16, Hero.Position.y, 0);
        host.Hold(new[] { "moveRight" }, 60);
        Assert.InRange(Hero.velocity.x, 80, 100);
        Assert.Equal("Walk", Find<AnimationPlayer>("Hero", "FeetAnim").CurrentAnimation);
        Assert.Equal(Vector2.One, Find<Node2D>("Hero", "Draw").Scale);
        host.Hold(new[] { "moveLeft" }, 60);
        Assert.True(Hero.velocity.x < 0);
        // Facing left is shown by flipping Draw's Scale.x to -1. Facing right keeps the scale at
        // One.
        Assert.Equal(-1, Find<Node2D>("Hero", "Draw").Scale.x);
        host.Frames(60);
        // After 60 frames with no input, the walking speed has decayed to between -1 and 0.
        Assert.InRange(Hero.velocity.x, -1, 0);
        // One frame of climb while on the ground acts as a jump: upward speed over 100, a rise
        // above y 16, and the hero off the floor.
        host.Hold(new[] { "climb" }, 1);
        Assert.True(Hero.velocity.y < -100 && Hero.Position.y < 16 && !Hero.IsOnFloor());
        host.Frames(60);
        Assert.True(Hero.IsOnFloor());
        Assert.Equal(16, Hero.Position.y, 0);
        // Placed high in open space, the hero falls for 200 frames and reaches the fall-speed
        // clamp, which the range pins to 1590 to 1600.
        Hero.Position = new Vector2(-3000, -5000);
        host.Frames(200);
        Assert.InRange(Hero.velocity.y, 1590, 1600);
    }

    [Fact]
    public void Job03_HardLandingHurtsFlashesRedAndHealsToTheWholeHeart()
    {
        host.Frames(10);
        Hero.Position = new Vector2(500, 0);
        // Steps one frame at a time, for at most 120 frames, until the landing first changes hp
        // from 3. It then reads hp one frame later.
        for (int i = 0; i < 120 && Hero.hp == 3; i++) host.Frames(1);
        host.Frames(1);
        float hurt = Hero.hp;
        Assert.InRange(hurt, 1, 2.9f);
        Assert.True(Hero.hurtPlayer.Playing);
        Color fade = Find<ColorRect>("UI", "Fade").Color;
        Assert.True(fade.r > 0.5f && fade.g == 0 && fade.a > 0);
        host.Frames(60);
        // No healing happens in the next 60 frames.
        Assert.Equal(hurt, Hero.hp);
        host.Frames(900);
        // Healing then stops at the next whole heart: a landing that leaves 1.4 heals to 2, not to
        // 3.
        Assert.Equal(Mathf.Ceil(hurt), Hero.hp);
    }

    [Fact]
    public void Job03_LandingBesideAWallHurtsOnceNotOncePerSubStep()
    {
        var wall = new StaticBody2D();
        // This is a box from x 1103 to 1163 and y 100 to 166. The landing at x 1100 happens right
        // beside its left side, while the one at x 1000 is clear of it.
        wall.AddChild(new CollisionPolygon2D { Polygon = new[] { new Vector2(1103, 100), new Vector2(1163, 100), new Vector2(1163, 166), new Vector2(1103, 166) } });
        host.Game.AddChild(wall);
        host.Frames(10);
        // Runs the same landing twice, at y 164 with velocity (333, 530) and hp 3: once in the
        // open and once beside the wall. Each run returns the hp lost in that one frame.
        float[] hurt = new[] { 1000f, 1100f }.Select(x =>
        {
            Hero.hp = 3;
            Hero.Position = new Vector2(x, 164);
            Hero.velocity = new Vector2(333, 530);
            host.Frames(1);
            return 3 - Hero.hp;
        }).ToArray();
        Assert.True(hurt[0] > 0);
        // The two losses must match to 3 decimals, so extra contacts with the wall inside one
        // frame add no more hurt.
        Assert.Equal(hurt[0], hurt[1], 3);
    }

    [Fact]
    public void Job04_ThrowFliesTowardTheMouseAndSticksInRock()
    {
        host.Frames(30);
        host.Aim(200, -300);
        host.Hold(new[] { "rope" }, 60);
        // The hook does not exist yet when the hold ends; it appears on the next frame.
        Assert.Null(Rope.hook);
        host.Frames(1);
        Assert.False(Rope.hook.affixed);
        // A dot product above 0.99 between unit vectors keeps the throw within about 8 degrees of
        // the aim.
        Assert.True(Rope.hook.velocity.Normalized().Dot(new Vector2(200, -300).Normalized()) > 0.99f);
        // The hook's velocity length must be between 19 and 21.
        Assert.InRange(Rope.hook.velocity.Length(), 19, 21);
        host.Frames(60);
        Assert.True(Rope.hook.affixed);
        Assert.InRange(Rope.hook.Position.y, -400, -397);
        Assert.True(Find<AudioStreamPlayer2D>("Hero", "LeftRope", "HitPlayer").Playing);
        // The rope runs from the hook, at the start of the first segment, to the hero, at the end
        // of the last segment.
        Assert.Equal(Rope.hook.Position, Rope.StartSegment().a);
        Assert.Equal(Hero.Position, Rope.EndSegment().b);
    }

    [Fact]
    public void Job05_RopeWrapsOnTheOverhangCornerAndUnwraps()
    {
        Hang();
        int straight = host.Segments;
        // The path goes twenty steps left along y 10, from x 300 to -365, then thirty steps up
        // along x -400, from y 10 to -570. Walking it and then its reverse carries the rope round
        // the overhang corner and back.
        var path = Enumerable.Range(0, 20).Select(i => new Vector2(300 - 35 * i, 10))
            .Concat(Enumerable.Range(0, 30).Select(i => new Vector2(-400, 10 - 20 * i))).ToList();
        int most = 0;
        foreach (Vector2 p in path.Concat(Enumerable.Reverse(path)))
        {
            Hero.Position = p;
            host.Frames(1);
            most = System.Math.Max(most, host.Segments);
        }
        // At most one wrap point may be added, and it must be gone again at the end of the return
        // walk.
        Assert.Equal(straight + 1, most);
        Assert.Equal(straight, host.Segments);
    }

    [Fact]
    public void Job06_SwingAndHangAndFlyingHookIsHeldAtMaxLength()
    {
        Hang();
        float x = Hero.Position.x, length = Rope.RopeLength();
        host.Hold(new[] { "moveRight" }, 30);
        Assert.True(Hero.Position.x > x + 10);
        host.Hold(new[] { "moveLeft" }, 60);
        Assert.True(Hero.velocity.x < 0);
        host.Frames(120);
        // While swinging, the rope must stay between 10 shorter and 60 longer than it was when
        // hanging, and the hero must stay above y 0.
        Assert.InRange(Rope.RopeLength(), length - 10, length + 60);
        Assert.True(Hero.Position.y < 0);

        // Second part: the test drops the rope and throws it up and to the left, and the hook is
        // expected not to stick there.
        Hero.Position = Vector2.Zero;
        Rope.DropRope();
        host.Frames(30);
        host.Aim(-300, -600);
        host.Hold(new[] { "rope" }, 60);
        host.Frames(180);
        // After 180 frames the hook is still loose, and the rope is held between 100 under and 25
        // over maxRopeLength.
        Assert.False(Rope.hook.affixed);
        Assert.InRange(Rope.RopeLength(), Hero.maxRopeLength - 100, Hero.maxRopeLength + 25);
    }

    [Fact]
    public void Job07_ClimbShortensTheRope()
    {
        Hang();
        float length = Rope.RopeLength(), y = Hero.Position.y;
        host.Hold(new[] { "climb" }, 60);
        Assert.True(Rope.RopeLength() < length - 50);
        Assert.True(Hero.Position.y < y - 50);
        Assert.Equal("Climb", Hero.handAnim.CurrentAnimation);
    }

    [Fact]
    public void Job08_SlideLetsTheRopeRunOut()
    {
        Hang();
        float length = Rope.RopeLength();
        host.Frames(30);
        float held = Rope.RopeLength();
        host.Hold(new[] { "slide" }, 60);
        // Hanging still for 30 frames lengthens the rope by less than 10. Slide then lets out more
        // than 50 in 60 frames.
        Assert.True(held - length < 10);
        Assert.True(Rope.RopeLength() > held + 50);
    }

    [Fact]
    public void Job09_DropReelsTheRopeInUntilItIsGone()
    {
        Hang();
        float length = Rope.RopeLength();
        host.Hold(new[] { "drop" }, 1);
        // Drop starts the reeling at once. After 3 frames the rope is shorter, and after 60 more
        // frames the hook and every segment are gone.
        Assert.True(Rope.hook.retracting);
        host.Frames(3);
        Assert.True(Rope.RopeLength() < length);
        host.Frames(60);
        Assert.Null(Rope.hook);
        Assert.Equal(0, host.Segments);
    }

    [Fact]
    public void Job10_LavaKillsAndTheHeroWakesAtTheStart()
    {
        Hang();
        // The test name puts (1700, 500) in the lava. The loop waits up to 120 frames for hp to
        // reach 0.
        Hero.Position = new Vector2(1700, 500);
        for (int i = 0; i < 120 && Hero.hp > 0; i++) host.Frames(1);
        Assert.True(Hero.hp <= 0);
        host.Frames(40);
        // 40 frames after death, the fade is nearly opaque. Within 60 more frames, the hero wakes
        // with 3 hp within 17 of the origin, the rope is gone and WAKE UP is shown.
        Assert.True(Find<ColorRect>("UI", "Fade").Color.a > 0.8f);
        for (int i = 0; i < 60 && Hero.hp <= 0; i++) host.Frames(1);
        Assert.Equal(3, Hero.hp);
        Assert.InRange(Hero.Position.Length(), 0, 17);
        Assert.False(Rope.RopeExists());
        Assert.Contains("WAKE UP", host.Texts());
    }

    [Fact]
    public void Job11_MushroomHealsFastAndBecomesThePlaceToWake()
    {
        var spores = Find<Particles2D>("Mushrooms", "Particles");
        Hero.hp = 1.2f;
        Hero.Position = new Vector2(800, 150);
        host.Frames(120);
        Assert.True(spores.Emitting);
        // Over 120 frames near the mushroom, hp rises from 1.2 by between 1.0 and 1.4. Unlike the
        // healing in Job03, it does not stop at a whole heart: it reaches 3 after 120 more frames.
        Assert.InRange(Hero.hp, 2.2f, 2.6f);
        host.Frames(120);
        Assert.Equal(3, Hero.hp);
        Hero.Position = new Vector2(500, 150);
        host.Frames(2);
        Assert.False(spores.Emitting);
        // A death in the lava now wakes the hero at the mushroom, at x 800 and y 150 to 166,
        // within 160 frames.
        Hero.Position = new Vector2(1700, 500);
        host.Frames(160);
        Assert.Equal(800, Hero.Position.x, 0);
        Assert.InRange(Hero.Position.y, 150, 166);
    }

    [Fact]
    public void Job12_StoryMessageThenFollowUpsThenCreditsThenQuit()
    {
        // After the hero enters at x -500, the message shows at once. The rope slips 250 frames
        // later, "Falling." shows 240 later, the screen is empty 240 later, the credits show 300
        // later, and quit comes between 2985 and 3005 frames after that.
        var voice = Find<AudioStreamPlayer2D>("MessageArea", "Player");
        Hero.Position = new Vector2(-500, 0);
        host.Frames(2);
        Assert.Equal(new[] { "Deeper. Always deeper." }, host.Texts());
        Assert.True(voice.Playing);
        host.Frames(250);
        Assert.Equal(new[] { "The rope slips." }, host.Texts());
        Assert.True(Hero.falling);
        // During the fall, the hero's player has its pitch lowered below 1 and its volume turned
        // below 0 dB.
        Assert.True(Hero.player.PitchScale < 1 && Hero.player.VolumeDb < 0);
        host.Frames(240);
        Assert.Equal(new[] { "Falling." }, host.Texts());
        host.Frames(240);
        Assert.Empty(host.Texts());
        host.Frames(300);
        Assert.Equal(new[] { "Thanks for playing." }, host.Texts());
        host.Frames(2985);
        Assert.False(host.Tree.QuitRequested);
        host.Frames(20);
        Assert.True(host.Tree.QuitRequested);
    }

    [Fact]
    public void Job12_PlainStoryMessageEndsAndHandsOnToo()
    {
        // The stub's Set turns "flash" into "Flash" and matches it ignoring case, so this reaches
        // the member named flash on MessageArea. With it off, the message must still hand on after
        // 252 frames.
        host.Game.GetNode("MessageArea").Set("flash", false);
        Hero.Position = new Vector2(-500, 0);
        host.Frames(252);
        Assert.Equal(new[] { "The rope slips." }, host.Texts());
    }

    [Fact]
    public void Job13_TutorialShowsWhileTheHeroIsInsideAfterTenSeconds()
    {
        var picture = Find<TextureRect>("Tutorial", "CanvasLayer", "TextureRect");
        Assert.NotNull(picture.Texture);
        // The picture is still hidden at frame 590 and nearly opaque by frame 650, so the ten
        // seconds of the test name fall between these two frame counts.
        host.Frames(590);
        Assert.Equal(0, picture.Modulate.a);
        host.Frames(60);
        Assert.True(picture.Modulate.a > 0.9f);
        // Moving the hero to x -300, outside the area, fades the picture out within 60 frames.
        Hero.Position = new Vector2(-300, 0);
        host.Frames(60);
        Assert.True(picture.Modulate.a < 0.1f);
    }

    [Fact]
    public void Job14_HeartsFillWithHp()
    {
        Hero.hp = 1.5f;
        host.Frames(1);
        // Each heart's fill height is 32 times the part of hp that falls in that heart: hp 1.5
        // gives 32, 16 and 0.
        float[] fill = host.Game.GetNode("UI").GetChildren().OfType<Heart>().Select(h => h.GetNode<Sprite>("Fill").RegionRect.Size.y).ToArray();
        Assert.Equal(32, fill[0]);
        Assert.InRange(fill[1], 16, 16.5f);
        Assert.Equal(0, fill[2]);
    }

    [Fact]
    public void Job15_CameraFollowsAndPostGetsLightDepthAndTint()
    {
        Hero.Position = new Vector2(500, 0);
        host.Frames(60);
        var shader = (ShaderMaterial)Find<Post>("Over", "Post").Material;
        // After 60 frames, the camera, the light position and the shader's camera position all sit
        // exactly on the hero.
        Assert.Equal(Hero.Position, Find<PixelCamera>("PixelCamera").GetCameraPosition());
        Assert.Equal(Hero.Position, shader.GetShaderParam("lightPosition"));
        Assert.Equal(Hero.Position, shader.GetShaderParam("cameraPosition"));
        // Depth is the hero's y divided by 20000. The tint uses depth as hue and 0.2 times depth
        // as saturation, at full value.
        Assert.Equal(Hero.Position.y / 20000, (float)shader.GetShaderParam("depth"), 5);
        Assert.Equal(Color.FromHsv(Hero.Position.y / 20000, 0.2f * Hero.Position.y / 20000, 1), shader.GetShaderParam("tintColor"));
    }

    [Fact]
    public void Job16_PauseMenuContinuesRestartsAndExits()
    {
        host.Frames(10);
        Hero.Position = new Vector2(500, -100);
        // Holding exit for one frame opens the pause menu and pauses the tree. The hero's position
        // then stays frozen for the next 30 frames.
        host.Run("hold exit 1");
        Assert.True(host.Tree.Paused);
        Vector2 paused = Hero.Position;
        host.Frames(30);
        Assert.Equal(paused, Hero.Position);
        host.Run("click Continue");
        host.Frames(1);
        Assert.False(host.Tree.Paused);
        // Continue removes the menu within a frame, so GetNode gives null, and the fall resumes.
        Assert.Null(host.Game.GetNode("Menu"));
        Assert.True(Hero.Position.y > paused.y);
        host.Run("hold exit 1");
        host.Run("click Restart");
        // Restart puts the hero back near the origin with full hp within 80 frames. Exit requests
        // quit at once.
        host.Frames(80);
        Assert.False(host.Tree.Paused);
        Assert.InRange(Hero.Position.Length(), 0, 17);
        Assert.Equal(3, Hero.hp);
        host.Run("hold exit 1");
        host.Run("click Exit");
        Assert.True(host.Tree.QuitRequested);
    }
}
