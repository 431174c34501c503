// Stand-in for Godot 3's C# API: the scene tree's frames, input, resources and printing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class SceneTree : Object
    {
        internal List<(Vector2 a, Vector2 b, Vector2 normal)> rock;

        public SceneTree()
        {
            Root = new Viewport { Name = "root" };
            Root.tree = this;
        }

        public Viewport Root { get; }
        public bool Paused { get; set; }
        public bool QuitRequested { get; private set; }
        public int ExitCode { get; private set; }

        public void Quit(int exitCode = -1)
        {
            // Only records the request here; Godot 3 ends the main loop, while in this stub Host
            // stops by checking QuitRequested.
            QuitRequested = true;
            ExitCode = exitCode;
        }

        internal void RockChanged() => rock = null;

        // One physics step: _PhysicsProcess in tree order, then the areas see which bodies came in or went out.
        public void Iteration(float delta)
        {
            Input.physicsFrame++;
            Input.inPhysics = true;
            // Pausing stops every node here, while in Godot a node whose pause mode is Process
            // keeps running.
            if (!Paused)
            {
                foreach (Node n in Root.Walk().ToList())
                    if (n.tree == this) n._PhysicsProcess(delta);
                var bodies = Root.Walk().OfType<KinematicBody2D>().ToList();
                foreach (Area2D area in Root.Walk().OfType<Area2D>().ToList())
                    area.Detect(bodies);
            }
            Input.inPhysics = false;
            Flush();
        }

        // One idle frame: _Process in tree order, then the pending _Draw, deferred calls and frees.
        public void Idle(float delta)
        {
            Input.idleFrame++;
            if (!Paused)
                foreach (Node n in Root.Walk().ToList())
                    if (n.tree == this) n._Process(delta);
            foreach (CanvasItem c in Root.Walk().OfType<CanvasItem>().Where(c => c.dirty).ToList())
            {
                c.dirty = false;
                c._Draw();
            }
            Flush();
        }

        private static void Flush()
        {
            while (deferred.Count > 0)
            {
                var calls = deferred.ToList();
                deferred.Clear();
                calls.ForEach(call => call());
            }
            Node.freeQueue.ForEach(n => n.Free());
            Node.freeQueue.Clear();
        }
    }

    public static class Input
    {
        private static readonly Dictionary<string, (long physics, long idle)> pressed = new Dictionary<string, (long, long)>();
        internal static long physicsFrame, idleFrame;
        internal static bool inPhysics;
        internal static Vector2 mouse;

        public static void ActionPress(string action)
        {
            if (!pressed.ContainsKey(action)) pressed[action] = (physicsFrame + 1, idleFrame + 1);
        }

        public static void ActionRelease(string action) => pressed.Remove(action);
        public static bool IsActionPressed(string action) => pressed.ContainsKey(action);

        // True only in the frame after the press.
        public static bool IsActionJustPressed(string action) =>
            pressed.TryGetValue(action, out var frame) && (inPhysics ? frame.physics == physicsFrame : frame.idle == idleFrame);

        public static void WarpMousePosition(Vector2 to) => mouse = to;
    }

    public class Resource : Object { }
    public class Texture : Resource { }
    public class AudioStream : Resource { }
    public class AudioStreamSample : AudioStream { }
    public class DynamicFontData : Resource { }
    public class Font : Resource { }
    public class Material : Resource { }

    public class ShaderMaterial : Material
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetShaderParam(string param, object value) => parameters[param] = value;
        public object GetShaderParam(string param) => parameters.TryGetValue(param, out var value) ? value : null;
    }

    public class DynamicFont : Font
    {
        public DynamicFontData FontData { get; set; }
        public int Size { get; set; } = 16;
        public bool UseFilter { get; set; }
        public bool UseMipmaps { get; set; }
        public Color OutlineColor { get; set; }
        public int OutlineSize { get; set; }

        /// <summary>
        /// Width is a flat 0.6 of the size per character here; Godot measures each glyph of the
        /// font.
        /// </summary>
        public Vector2 GetStringSize(string text) => new Vector2(Size * 0.6f * (text?.Length ?? 0), Size);
        public float GetAscent() => Size * 0.8f;
    }

    // A scene is made from a function that builds its node tree; each Instance builds a fresh one.
    public class PackedScene : Resource
    {
        private readonly Func<Node> build;
        public PackedScene(Func<Node> build) { this.build = build; }
        public Node Instance() => build();
        public T Instance<T>() where T : class => (T)(object)build();
    }

    public static class ResourceLoader
    {
        internal static readonly Dictionary<string, Resource> resources = new Dictionary<string, Resource>();

        // Saved scenes by path; null for an unknown scene; a blank placeholder for art that this repo lacks.
        public static T Load<T>(string path) where T : class
        {
            if (!resources.TryGetValue(path, out Resource r))
            {
                if (path.EndsWith(".tscn")) return null;
                // Missing art gives a new blank resource of the asked type, kept by path; Godot
                // returns null for a missing file.
                resources[path] = r = (Resource)Activator.CreateInstance(typeof(T));
            }
            return r as T;
        }
    }

    public static class ResourceSaver
    {
        public static void Save(string path, Resource resource) => ResourceLoader.resources[path] = resource;
    }

    public static class GD
    {
        public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
    }
}
