// The engine's part for ld48: the scenes the scripts load, built as node trees and saved under their res:// paths.
using System;
using Godot;

namespace ld48.Example
{
    /// <summary>
    /// Each scene is stored as a builder function, not a built tree, so every Instance call gets
    /// fresh nodes; the order of saving does not matter as long as all are saved before the first
    /// Instance.
    /// </summary>
    public static class Scenes
    {
        public static void Save()
        {
            Save("res://scene/Hook.tscn", () => N<Hook>("Hook", N<RayCast2D>("RopeRay"), N<Sprite>("Sprite")));
            Save("res://scene/RopeSegment.tscn", () => N<RopeSegment>("RopeSegment"));
            Save("res://scene/Message.tscn", () => N<Message>("Message", Canvas()));
            Save("res://scene/SilentMessage.tscn", () => N<SilentMessage>("SilentMessage", Canvas()));
            Save("res://scene/Menu.tscn", () => N<Menu>("Menu"));
            // RockA's box spans -50 to 50 on both axes around its origin.
            Save("res://scene/RockA.tscn", () => Poly(N<Rock>("RockA"), 0, 0, -50, -50, 100, 100));
            Save("res://scene/Game.tscn", Game);
        }

        private static void Save(string path, Func<Node> build) => ResourceSaver.Save(path, new PackedScene(build));

        /// <summary>
        /// Children are added in the order given, which is the order they have under the node.
        /// </summary>
        private static T N<T>(string name, params Node[] children) where T : Node, new()
        {
            T node = new T { Name = name };
            foreach (Node child in children) node.AddChild(child);
            return node;
        }

        /// <summary>
        /// Sets the local position and returns the same node, so calls can nest.
        /// </summary>
        private static T At<T>(T node, float x, float y) where T : Node2D
        {
            node.Position = new Vector2(x, y);
            return node;
        }

        /// <summary>
        /// With y down, the corners run top-left, top-right, bottom-right, bottom-left: Box(0, 0,
        /// 2, 1) gives (0,0), (2,0), (2,1), (0,1).
        /// </summary>
        private static Vector2[] Box(float x, float y, float width, float height) =>
            new[] { new Vector2(x, y), new Vector2(x + width, y), new Vector2(x + width, y + height), new Vector2(x, y + height) };

        /// <summary>
        /// left, top, width and height are in the node's own space, and x, y place the node. Start
        /// at (0, 16) with box (-700, 0, 1000, 60) covers x -700 to 300 and y 16 to 76 in its
        /// parent.
        /// </summary>
        private static T Poly<T>(T node, float x, float y, float left, float top, float width, float height) where T : Polygon2D
        {
            node.Polygon = Box(left, top, width, height);
            return At(node, x, y);
        }

        private static Node Canvas() => N<CanvasLayer>("Canvas", N<ColorRect>("ColorRect"));

        private static Node Rope(string name) => N<RopeController>(name,
            N<AudioStreamPlayer2D>("ThrowPlayer"), N<AudioStreamPlayer2D>("HitPlayer"), N<RayCast2D>("RopeRay"));

        private static Node Heart(int index)
        {
            Heart heart = N<Heart>("Heart" + index, N<Sprite>("Fill"));
            // The three hearts in UI get index 0, 1 and 2.
            heart.Set("index", index);
            return heart;
        }

        // An area over a box above its owner (down to 10 below it), whose body_entered/body_exited reach the owner's Entered/Exited.
        private static T Area<T>(T owner, float x, float y, float width, float height) where T : Node2D
        {
            // Mushrooms at (800, 160), with width 200 and height 100, gets x -100 to 100 and y
            // -100 to 10 locally, so x 700 to 900 and y 60 to 170 in the game, reaching just below
            // Lower's top at 166.
            Area2D area = N<Area2D>("Area2D", new CollisionPolygon2D { Polygon = Box(-width / 2, -height, width, height + 10) });
            // The signals are wired by method name, so the owner needs methods named Entered and
            // Exited.
            area.Connect("body_entered", owner, "Entered");
            area.Connect("body_exited", owner, "Exited");
            // The area comes after the owner's own children.
            owner.AddChild(area);
            return At(owner, x, y);
        }

        // The level: the hero starts at (0, 0) on a ledge under an overhang; left, a story message;
        // right, a drop that hurts to a lower ledge with a save mushroom, then lava. The random cave lies far below.
        private static Node Game()
        {
            Post post = N<Post>("Post");
            post.Material = new ShaderMaterial();
            // The loader keeps one resource per path, so every load of fuzz.png gets the same
            // texture.
            post.Set("texture", ResourceLoader.Load<Texture>("res://resources/fuzz.png"));

            MessageArea message = Area(N<MessageArea>("MessageArea", N<AudioStreamPlayer2D>("Player")), -500, 10, 160, 120);
            message.Set("message", "Deeper. Always deeper.");
            message.Set("flash", true);
            message.Set("sample", ResourceLoader.Load<AudioStreamSample>("res://resources/voice.wav"));
            // The two lines in messagesAfter are stored with the first message, in this order.
            message.Set("messagesAfter", new[] { "The rope slips.", "Falling." });

            // Its box spans x -150 to 150 and y -110 to 20, so the hero's starting point lies
            // inside it.
            Tutorial tutorial = Area(N<Tutorial>("Tutorial", N<CanvasLayer>("CanvasLayer", N<TextureRect>("TextureRect"))), 0, 10, 300, 120);
            tutorial.Set("texture", ResourceLoader.Load<Texture>("res://resources/tutorial.png"));

            // Start's top is 16 below the hero and runs from x -700 to 300. Lower begins at x 300
            // with its top at 166 and reaches x 1400. Lava fills x 1400 to 2000 between y 600 and
            // 640, with LavaFloor under it and LavaWall closing x 2000. The message area covers x
            // -580 to -420.
            return N<Game>("Game",
                N<PixelCamera>("PixelCamera"),
                N<CanvasLayer>("Over", post),
                N<CanvasLayer>("UI", N<ColorRect>("Fade"), Heart(0), Heart(1), Heart(2)),
                N<Hero>("Hero",
                    N<AudioStreamPlayer2D>("Player"), N<AudioStreamPlayer2D>("HurtPlayer"),
                    Rope("LeftRope"), Rope("RightRope"),
                    N<Node2D>("Draw", N<Sprite>("Sprite"), N<Sprite>("RightHand")),
                    N<AnimationPlayer>("FeetAnim"), N<AnimationPlayer>("HandAnim")),
                N<CaveSimple>("CaveSimple", N<Node2D>("Rocks",
                    Poly(N<Rock>("Start"), 0, 16, -700, 0, 1000, 60),
                    Poly(N<Rock>("Overhang"), 0, -400, -200, -40, 800, 40),
                    Poly(N<Rock>("Lower"), 300, 166, 0, 0, 1100, 60),
                    Poly(N<Rock>("LavaFloor"), 1400, 640, 0, 0, 600, 60),
                    Poly(N<Rock>("LavaWall"), 2000, 0, 0, 0, 60, 700))),
                At(N<Cave>("Cave", new CollisionPolygon2D { Name = "LeftWall" }, new CollisionPolygon2D { Name = "RightWall" },
                    new Polygon2D { Name = "LeftDraw" }, new Polygon2D { Name = "RightDraw" }), 0, 3000),
                Area(N<Mushrooms>("Mushrooms", N<Particles2D>("Particles")), 800, 160, 200, 100),
                message,
                tutorial,
                Poly(N<Lava>("Lava"), 1400, 600, 0, 0, 600, 40));
        }
    }
}
