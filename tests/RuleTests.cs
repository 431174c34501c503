// The rules, branches and error paths that the jobs rest on, and the helpers for callers (job 17).
using System.Collections.Generic;
using System.Linq;
using Godot;
using ld48;
using ld48.Example;
using Xunit;
using static ld48.Extensions;

public class RuleTests
{
    private readonly Host host = new Host();
    private static Hero Hero => Hero.instance;

    [Fact]
    public void HitIgnoresWeakBlowsKillsAtZeroAndHealingStopsAtTheWholeHeart()
    {
        host.Frames(10);
        // A blow of 0.29 does nothing, and 2 takes hp to 2. Because 2 is a whole heart, 20
        // seconds' worth of frames bring no healing. Then 4.1 leaves -1, so hp is not clamped at
        // zero.
        Hero.Hit(0.29f);
        Assert.Equal(3, Hero.hp);
        Hero.Hit(2);
        Assert.Equal(2, Hero.hp);
        host.Frames(60 * 20);
        Assert.Equal(2, Hero.hp);
        Hero.Hit(4.1f);
        Assert.Equal(-1, Hero.hp);
    }

    [Fact]
    public void RetractPastTheFirstSegmentSlipsToTheNextUntilTheRopeIsGone()
    {
        host.Frames(30);
        host.Aim(200, -300);
        host.Hold(new[] { "rope" }, 60);
        host.Frames(50);
        RopeController rope = Hero.currentRope;
        RopeSegment next = rope.RopeStartAnchor();
        float first = rope.StartSegment().Length(), length = rope.RopeLength();
        // Retracting 10 past the first segment's length drops that segment, makes the anchor read
        // before the call the new start, and takes first + 10 off the total. Retracting the whole
        // length removes both the rope and the hook.
        rope.RetractStart(first + 10);
        Assert.Same(next, rope.StartSegment());
        Assert.Equal(length - first - 10, rope.RopeLength(), 2);
        rope.RetractStart(length);
        Assert.False(rope.RopeExists());
        Assert.Null(rope.hook);
    }

    [Fact]
    public void MessageAreaSpeaksOnlyOnceAndNotToTheDead()
    {
        host.Frames(2);
        Hero.hp = 0;
        Hero.Position = new Vector2(-500, 0);
        host.Frames(2);
        Assert.Empty(host.Texts());
        host.Frames(80);
        Assert.Equal(new[] { "WAKE UP" }, host.Texts());
        Hero.Position = new Vector2(-500, 0);
        host.Frames(2);
        Assert.Contains("Deeper. Always deeper.", host.Texts());
        Hero.Position = new Vector2(-300, 0);
        host.Frames(2);
        Hero.Position = new Vector2(-500, 0);
        host.Frames(2);
        Assert.Single(host.Texts(), "Deeper. Always deeper.");
    }

    [Fact]
    public void CaveWallsAreOnePolygonASideWithAShaftAtLeast300Wide()
    {
        Node cave = host.Game.GetNode("Cave");
        Assert.Equal(2, cave.GetChildren().OfType<CollisionPolygon2D>().Count());
        Vector2[] left = cave.GetNode<CollisionPolygon2D>("LeftWall").Polygon, right = cave.GetNode<CollisionPolygon2D>("RightWall").Polygon;
        Assert.Equal(left, cave.GetNode<Polygon2D>("LeftDraw").Polygon);
        Assert.Equal(left.Length, right.Length);
        // The last two points are left out of the pairing. Every other point has the same y on
        // both walls and a gap of at least 299.9.
        for (int i = 0; i < left.Length - 2; i++)
        {
            Assert.Equal(left[i].y, right[i].y);
            Assert.True(right[i].x - left[i].x >= 299.9f);
        }
    }

    [Fact]
    public void RandIntLeavesOutItsUpperBound()
    {
        // A thousand draws from RandInt(0, 3) must give exactly 0, 1 and 2, and never 3. RandItem
        // on a one-item list returns that item.
        Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 1000).Select(_ => Random.RandInt(0, 3)).Distinct().OrderBy(i => i));
        Assert.Equal(7, new List<int> { 7 }.RandItem());
    }

    [Fact]
    public void ExampleAnswersBadCommandsWithAnErrorLine()
    {
        // Malformed commands and a click with no menu open both answer with a line starting
        // "error".
        Assert.StartsWith("error", host.Run("jump 3"));
        Assert.StartsWith("error", host.Run("wait many"));
        Assert.StartsWith("error", host.Run("click Continue"));
        // A line that is only a comment returns null. A trailing comment after "wait 5" is
        // dropped, and the reply starts with "frame 5".
        Assert.Null(host.Run("# a comment"));
        Assert.StartsWith("frame 5 ", host.Run("wait 5  # five frames"));
    }

    [Fact]
    public void Job17_RemapInvLerpClampedRotate90SnapAndSwizzles()
    {
        Assert.Equal(15f, 5f.Remap(0, 10, 10, 20));
        Assert.Equal(new[] { 0f, 0.25f, 1f }, new[] { -5f, 2.5f, 15f }.Select(v => v.InvLerpClamped(0, 10)));
        // Rotate90(1) turns (1, 2) into (-2, 1), and Rotate90(-1) turns it the other way, into (2,
        // -1).
        Assert.Equal(V2(-2, 1), V2(1, 2).Rotate90(1));
        Assert.Equal(V2(2, -1), V2(1, 2).Rotate90(-1));
        // Snap floors: 1.5 becomes 1, -0.5 becomes -1 and 2.9 becomes 2. With a step of 5, both 7
        // and 9 become 5 and -1 becomes -5.
        Assert.Equal(V3(1, -1, 2), V3(1.5f, -0.5f, 2.9f).Snap());
        Assert.Equal(V3(5, 5, -5), V3(7, 9, -1).Snap(V3(5)));
        Assert.Equal(V3(3, 2, 1), V3(1, 2, 3).zyx());
        // yxo gives y, then x, then a zero.
        Assert.Equal(V3(2, 1, 0), V2(1, 2).yxo());
        Assert.Equal(V2(1, 3), V3(1, 2, 3).xz());
    }
}
