// Stand-in for Godot 3's C# API: Object, the node tree and the node types the game's scenes hold, as plain state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExportAttribute : Attribute { }

    public class Object
    {
        internal static readonly List<Action> deferred = new List<Action>();
        private readonly List<(string signal, Object target, string method)> connections = new List<(string, Object, string)>();

        public void Connect(string signal, Object target, string method) => connections.Add((signal, target, method));

        public void EmitSignal(string signal, params object[] args)
        {
            foreach (var c in connections.Where(c => c.signal == signal).ToList())
                c.target.Call(c.method, args);
        }

        // Engine names such as "add_child" reach the C# member AddChild.
        private object Call(string method, params object[] args) => ((MethodInfo)Member(method)).Invoke(this, args);

        public void CallDeferred(string method, params object[] args) => deferred.Add(() => Call(method, args));

        /// <summary>
        /// An unknown name throws MissingMemberException here, through Member, whereas Godot's Set
        /// quietly ignores a property the object does not have.
        /// </summary>
        public void Set(string property, object value)
        {
            MemberInfo m = Member(property);
            if (m is FieldInfo f) f.SetValue(this, value);
            else ((PropertyInfo)m).SetValue(this, value);
        }

        private MemberInfo Member(string name)
        {
            name = string.Concat(name.Split('_').Select(w => w.Length > 0 ? char.ToUpper(w[0]) + w.Substring(1) : w));
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase;
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MemberInfo[] found = t.GetMember(name, all);
                if (found.Length > 0) return found[0];
            }
            throw new MissingMemberException(GetType().Name, name);
        }
    }

    public class Node : Object
    {
        internal static readonly List<Node> freeQueue = new List<Node>();
        internal readonly List<Node> children = new List<Node>();
        private Node parent;
        internal SceneTree tree;
        private bool ready;
        internal bool freed;

        public Node() { Name = GetType().Name; }

        public string Name { get; set; }

        public virtual void _Ready() { }
        public virtual void _Process(float delta) { }
        public virtual void _PhysicsProcess(float delta) { }

        public void AddChild(Node child)
        {
            child.parent = this;
            children.Add(child);
            if (tree != null)
            {
                child.EnterTree(tree);
                child.MakeReady();
            }
        }

        private void EnterTree(SceneTree sceneTree)
        {
            tree = sceneTree;
            sceneTree.RockChanged();
            (this as CanvasItem)?.Update();
            foreach (Node c in children) c.EnterTree(sceneTree);
        }

        // _Ready runs children first, once per node.
        private void MakeReady()
        {
            foreach (Node c in children.ToList()) c.MakeReady();
            if (!ready)
            {
                ready = true;
                _Ready();
            }
        }

        internal void Free()
        {
            parent?.children.Remove(this);
            parent = null;
            foreach (Node n in Walk())
            {
                n.tree?.RockChanged();
                n.tree = null;
                n.freed = true;
            }
        }

        internal IEnumerable<Node> Walk() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Walk()));

        /// <summary>
        /// Only a direct child whose Name equals the whole string is found, so a path such as "A/B"
        /// or ".." gives null in this stub, while Godot follows node paths.
        /// </summary>
        public Node GetNode(string path) => children.Find(c => c.Name == path);
        public T GetNode<T>(string path) where T : class => (T)(object)GetNode(path);
        public Node GetParent() => parent;
        public Godot.Collections.Array GetChildren()
        {
            var all = new Godot.Collections.Array();
            all.AddRange(children);
            return all;
        }
        public SceneTree GetTree() => tree;
        public Viewport GetViewport() => tree?.Root;
        public void QueueFree() { if (!freeQueue.Contains(this)) freeQueue.Add(this); }
    }

    public class CanvasItem : Node
    {
        internal bool dirty;
        public Color Modulate { get; set; } = Colors.White;
        public Material Material { get; set; }

        public void Update() => dirty = true;
        public virtual void _Draw() { }

        public Rect2 GetViewportRect() => new Rect2(Vector2.Zero, GetViewport().Size);

        // The mouse's screen position, through the camera (the screen's centre is the camera's position).
        public Vector2 GetLocalMousePosition()
        {
            Camera2D camera = GetTree().Root.Walk().OfType<Camera2D>().FirstOrDefault();
            Vector2 global = camera == null ? Input.mouse : camera.GetCameraPosition() + Input.mouse - GetViewport().Size / 2;
            return global - ((this as Node2D)?.GlobalPosition ?? Vector2.Zero);
        }

        // A renderer isn't rebuilt: draw calls draw nothing.
        public void DrawLine(Vector2 from, Vector2 to, Color color, float width = 1, bool antialiased = false) { }
        public void DrawString(Font font, Vector2 position, string text, Color modulate) { }
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;
        public int ZIndex { get; set; }

        /// <summary>
        /// This stub only sums parent positions, while Godot's global position also applies the
        /// parents' Rotation and Scale.
        /// </summary>
        internal Vector2 GlobalPosition
        {
            get => Position + ParentPosition();
            set => Position = value - ParentPosition();
        }

        private Vector2 ParentPosition() => GetParent() is Node2D p ? p.GlobalPosition : Vector2.Zero;
    }

    public class Control : CanvasItem { public Vector2 RectSize { get; set; } }
    // Setting the colour of a freed ColorRect throws, as Godot does for a disposed object.
    public class ColorRect : Control
    {
        private Color color = Colors.White;
        public Color Color { get => color; set => color = freed ? throw new System.ObjectDisposedException(GetType().FullName) : value; }
    }
    public class TextureRect : Control { public Texture Texture { get; set; } }
    public class Label : Control { }
    public class CanvasLayer : Node { }
    public class Sprite : Node2D { public Rect2 RegionRect { get; set; } }
    public class Particles2D : Node2D { public bool Emitting { get; set; } }

    public class Polygon2D : Node2D
    {
        public Vector2[] Polygon { get; set; } = new Vector2[0];
        public Color Color { get; set; } = Colors.White;
    }

    public class Camera2D : Node2D
    {
        public Vector2 GetCameraPosition() => GlobalPosition;
    }

    public class AnimationPlayer : Node
    {
        public string CurrentAnimation { get; set; } = "";
        public float PlaybackSpeed { get; set; } = 1;
        /// <summary>
        /// This value never advances with time in this stub; only Seek changes it, while Godot
        /// moves it forward as the animation plays.
        /// </summary>
        public float CurrentAnimationPosition { get; private set; }
        public void Play(string name = "") { if (name != "") CurrentAnimation = name; }
        public void Seek(float seconds, bool update = false) => CurrentAnimationPosition = seconds;
    }

    public class AudioStreamPlayer2D : Node2D
    {
        public AudioStream Stream { get; set; }
        public float PitchScale { get; set; } = 1;
        public float VolumeDb { get; set; }
        public bool Playing { get; private set; }
        /// <summary>
        /// Playing turns true and never back to false in this stub, and fromPosition is ignored; in
        /// Godot, playback stops when the stream ends.
        /// </summary>
        public void Play(float fromPosition = 0) => Playing = true;
    }

    public class Viewport : Node
    {
        private Vector2 size = new Vector2(1024, 768);
        public Vector2 Size
        {
            get => size;
            set { size = value; EmitSignal("size_changed"); }
        }
    }
}

namespace Godot.Collections
{
    public class Array : System.Collections.Generic.List<object> { }
    public class Dictionary : System.Collections.Generic.Dictionary<object, object> { }
}
