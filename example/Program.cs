// The engine's part for ld48: runs Game.tscn frame by frame, taking keyboard and mouse from typed commands.
using System;
using System.Globalization;
using System.Linq;
using Godot;

namespace ld48.Example
{
    /// <summary>
    /// Host owns one SceneTree with the game instanced under its root, advances it in fixed frames
    /// and turns each command line into held actions, mouse moves or menu clicks.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Every physics step and idle frame gets the same 1/60 s, so "wait 60" advances one
        /// simulated second.
        /// </summary>
        private const float Delta = 1 / 60f;
        public readonly SceneTree Tree = new SceneTree();
        public int Frame;

        public Host()
        {
            // The scene builders must be saved before Game.tscn is loaded, because the loader
            // gives null for a .tscn path that was never saved.
            Scenes.Save();
            Hero.hp = 3; // static in the game: a new start has all three hearts, as a new process would
            Tree.Root.AddChild(ResourceLoader.Load<PackedScene>("res://scene/Game.tscn").Instance());
        }

        public Node Game => Tree.Root.GetNode("Game");
        public int Segments => Game.GetChildren().OfType<RopeSegment>().Count();

        // The texts that Message and SilentMessage nodes show.
        public string[] Texts() => Game.GetNode("UI").GetChildren().OfType<Node>()
            .Select(n => n is Message m ? m.message : (n as SilentMessage)?.message).Where(t => t != null).ToArray();

        public void Frames(int count)
        {
            // Each frame is one physics step and then one idle frame. Frame rises only for frames
            // that actually ran, and the loop stops as soon as the game has asked to quit, so
            // "wait 100" may run fewer.
            for (int i = 0; i < count && !Tree.QuitRequested; i++, Frame++)
            {
                Tree.Iteration(Delta);
                Tree.Idle(Delta);
            }
        }

        public void Hold(string[] actions, int frames)
        {
            // All actions are held for the whole run and released together, and a press counts as
            // just pressed in the first frame after it; "hold left jump 10" holds left and jump
            // for ten frames.
            foreach (string action in actions) Input.ActionPress(action);
            Frames(frames);
            foreach (string action in actions) Input.ActionRelease(action);
        }

        /// <summary>
        /// Offsets are taken from the viewport's centre: "aim 0 -40" puts the mouse 40 pixels above
        /// it.
        /// </summary>
        public void Aim(float x, float y) => Input.WarpMousePosition(Tree.Root.Size / 2 + new Vector2(x, y));

        // One command line; returns the status line, or an error line.
        public string Run(string line)
        {
            // Text after '#' is a comment; a blank or comment-only line gives null, which Main
            // does not print.
            string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            try
            {
                switch (words[0])
                {
                    // Each when clause checks the word count, so a known command with the wrong
                    // count falls through to the unknown-command error.
                    case "wait" when words.Length == 2:
                        Frames(int.Parse(words[1]));
                        break;
                    case "hold" when words.Length > 2:
                        // All words between the command and the last one are action names; the
                        // last word is the frame count.
                        Hold(words[1..^1], int.Parse(words[^1]));
                        break;
                    case "aim" when words.Length == 3:
                        // Invariant culture keeps the decimal point a dot whatever the machine's
                        // locale.
                        Aim(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                        break;
                    case "click" when words.Length == 2:
                        Menu menu = Game.GetNode<Menu>("Menu");
                        if (menu == null) return "error: no menu is open";
                        if (words[1] == "Restart") menu.Restart();
                        else if (words[1] == "Continue") menu.Continue();
                        else if (words[1] == "Exit") menu.Exit();
                        else return "error: no button " + words[1];
                        break;
                    default:
                        return "error: unknown command: " + line.Trim();
                }
            }
            catch (FormatException)
            {
                // A word that int.Parse or float.Parse rejects lands here; arguments are parsed
                // before any call, so no frame has run and no action has been pressed.
                return "error: bad number in: " + line.Trim();
            }
            return Status();
        }

        public string Status()
        {
            Hero hero = Hero.instance;
            RopeController rope = hero.currentRope;
            // The checks run in order, so a hook that is retracting shows as reeling in even if it
            // is still affixed.
            string hook = rope.hook == null ? "none" : rope.hook.retracting ? "reeling in" : rope.hook.affixed ? "stuck" : "flying";
            string texts = string.Join(" ", Texts().Select(t => "\"" + t + "\""));
            // hp shows two decimals and rope length a whole number, so a length of 123.6 prints as
            // 124.
            return string.Format(CultureInfo.InvariantCulture,
                "frame {0} hero {1} velocity {2} floor {3} hp {4:0.00} rope {5} segments {6:0} long hook {7} paused {8} texts [{9}]",
                Frame, hero.Position, hero.velocity, hero.IsOnFloor() ? "yes" : "no", Hero.hp,
                Segments, rope.RopeLength(), hook, Tree.Paused ? "yes" : "no", texts);
        }

        public static void Main()
        {
            var host = new Host();
            Console.WriteLine(host.Status());
            string line;
            // Reading ends at the end of input or when the game quits, and the exit code is
            // printed only in the second case.
            while (!host.Tree.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string answer = host.Run(line);
                if (answer != null) Console.WriteLine(answer);
            }
            if (host.Tree.QuitRequested) Console.WriteLine("quit " + host.Tree.ExitCode);
        }
    }
}
