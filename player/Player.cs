/*
 * Drives the game headlessly from text commands. The constructor routes the engine log into Print,
 * builds the prefabs in dependency order, registers both scene builders, loads the menu and runs
 * its first frames. Execute splits a line into words and dispatches to a handler, which acts on
 * live scene objects and then steps the engine. It finally notes any scene change. Print appends
 * to a per-call buffer and writes through to the optional writer, and InputEvents listens to the
 * input controller for the length of one touch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ColonialDefense;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// The start: applies the settings, builds the prefabs, registers the scenes, loads MainMenu and
    /// runs one frame; then each Execute runs one typed command. Everything printed (the game's log
    /// as "LOG: ...", the player's own lines) goes to the writer as it happens and is also returned
    /// by Execute.
    /// </summary>
    public sealed class Player
    {
        /// <summary>
        /// Optional writer; when null, output is only returned.
        /// </summary>
        private readonly TextWriter _writer;
        /// <summary>
        /// Cleared at the start of every Execute, so each return value holds just that command's
        /// lines.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();

        /// <summary>
        /// Set only by the quit command; the caller decides when to stop.
        /// </summary>
        public bool HasQuit { get; private set; }
        public int Seed { get; private set; }
        /// <summary>What the start printed (settings, the first frame's log).</summary>
        public string StartOutput { get; private set; }

        public Player(PlayerOptions options, TextWriter writer = null)
        {
            _writer = writer;
            // The log handler is hooked first, so messages from Settings and from prefab building
            // are already captured.
            Debug.LogHandler = (kind, message) => Print(kind + ": " + message);

            Seed = Settings.Apply(options);
            Print(string.Format("player: platform {0}, data {1}, seed {2}, screen {3}x{4}",
                Application.platform, Application.persistentDataPath, Seed, Screen.width, Screen.height));

            // Weapons, then monsters, then levels: the level prefabs read both earlier sets, and
            // the scene builders registered next read all three.
            WeaponPrefabs.Build();
            MonsterPrefabs.Build();
            LevelPrefabs.Build();
            Engine.RegisterScene(MainMenuScene.Name, MainMenuScene.Build);
            Engine.RegisterScene(GameScene.Name, GameScene.Build);
            Engine.LoadLevelNow(MainMenuScene.Name);
            // The menu's first frames run before the first command, as on a device.
            Engine.Run(0.1f);
            PrintScene(null);
            // Snapshot of everything printed during start-up, taken before the first Execute
            // clears the buffer.
            StartOutput = _output.ToString();
        }

        /// <summary>
        /// The scene is recorded before the command so the closing PrintScene prints a "scene:"
        /// line only when it changed; for example, "press Level1" from the menu ends with "scene:
        /// GameScene". Blank and "#" lines return "" with no scene line at all. A null line counts
        /// as blank.
        /// </summary>
        public string Execute(string line)
        {
            _output.Clear();
            string scene = Application.loadedLevelName;
            string[] words = (line ?? "").Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return "";
            }
            try
            {
                Run(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
            }
            catch (FormatException)
            {
                Print("error: numbers expected: " + line);
            }
            catch (Exception e)
            {
                Print("error: " + e.Message);
            }
            PrintScene(scene);
            return _output.ToString();
        }

        /// <summary>
        /// Only the command word is lowercased. Arguments keep their case, so button and field
        /// names must match exactly, while slot names are compared without case.
        /// </summary>
        private void Run(string command, string[] args)
        {
            switch (command)
            {
                case "press":
                    Need(args, 1, "press NAME");
                    Press(args[0]);
                    break;
                case "drag":
                    Need(args, 2, "drag FROM TO");
                    Drag(args[0], args[1]);
                    break;
                case "type":
                    Need(args, 2, "type NAME TEXT");
                    // Words after the name are joined with single spaces, so runs of spaces in the
                    // typed text collapse to one.
                    TypeInto(args[0], string.Join(" ", args.Skip(1)));
                    break;
                case "tap":
                    Need(args, 2, "tap X Y");
                    // Passing the same point twice makes Touch take its tap path, with no moves.
                    Touch(new Vector2(Num(args[0]), Num(args[1])), new Vector2(Num(args[0]), Num(args[1])));
                    break;
                case "swipe":
                    Need(args, 4, "swipe X1 Y1 X2 Y2");
                    Touch(new Vector2(Num(args[0]), Num(args[1])), new Vector2(Num(args[2]), Num(args[3])));
                    break;
                case "wait":
                    Need(args, 1, "wait SECONDS");
                    Engine.Run(Num(args[0]));
                    break;
                case "show":
                    // Trailing newlines are trimmed because Print adds its own.
                    Print(ShowCommand.Render().TrimEnd('\n'));
                    break;
                case "quit":
                    HasQuit = true;
                    break;
                default:
                    Print("error: unknown command '" + command + "' (press, drag, type, tap, swipe, wait, show, quit)");
                    break;
            }
        }

        /// <summary>Clicks the active, interactable button of that name, then runs a frame.</summary>
        private void Press(string name)
        {
            // Every button with the name is collected so that, on failure, the message can tell an
            // inactive button from one that is active but not interactable.
            var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name == name).ToList();
            var button = buttons.FirstOrDefault(b => b.isActiveAndEnabled && b.IsInteractable());
            if (button == null)
            {
                Print(buttons.Any(b => b.isActiveAndEnabled)
                    ? "error: button " + name + " is not interactable"
                    : "error: no active button named " + name);
                return;
            }
            // The click is sent straight to the button, with no raycast, so overlapping UI cannot
            // catch it.
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            Frames();
        }

        /// <summary>
        /// Drags slot FROM's icon onto slot TO (names Slot1..Slot6, or 1..6): the icon's drag start,
        /// the drop on TO's WeaponDropComponent, the drag end.
        /// </summary>
        private void Drag(string from, string to)
        {
            // Both slots must exist and both must hold a weapon; otherwise nothing is dragged.
            WeaponSlot a = Slot(from), b = Slot(to);
            if (a == null || b == null)
            {
                Print("error: no active weapon slot " + (a == null ? from : to));
                return;
            }
            if (a.AssignedWeapon == null || b.AssignedWeapon == null)
            {
                Print("error: slot " + (a.AssignedWeapon == null ? from : to) + " holds no weapon");
                return;
            }
            a.StartDrag();
            b.GetComponent<WeaponDropComponent>().OnDrop(
                new PointerEventData(EventSystem.current) { pointerDrag = a.WeaponIcon.gameObject });
            a.EndDrag();
            Frames();
        }

        private static WeaponSlot Slot(string name)
        {
            // "3" becomes "Slot3", while "slot3" is kept as typed and still matches because the
            // comparison ignores case.
            string full = name.StartsWith("Slot", StringComparison.OrdinalIgnoreCase) ? name : "Slot" + name;
            return UnityEngine.Object.FindObjectsOfType<WeaponSlot>()
                .FirstOrDefault(s => string.Equals(s.name, full, StringComparison.OrdinalIgnoreCase));
        }

        private void TypeInto(string name, string text)
        {
            // The field name must match exactly, and only an active field counts.
            var field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == name && f.isActiveAndEnabled);
            if (field == null)
            {
                Print("error: no active input field named " + name);
                return;
            }
            field.Submit(text);
            Frames();
        }

        /// <summary>
        /// A touch of the world from one point to another (the same point: a tap), in world units,
        /// through the mouse on desktop platforms and through a finger on the others: one frame
        /// down, frames of movement, one frame up. The input controller's events are reported.
        /// </summary>
        private void Touch(Vector2 from, Vector2 to)
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                Print("error: no camera in this scene");
                return;
            }
            // Steps are about 0.25 world units long and clamped to 2..60. From (0,0) to (3,0)
            // gives ceil(12) = 12 moves and 13 points, (0,0) to (0.1,0) gives ceil(0.4) = 1,
            // raised to 2, and a 20-unit swipe gives 80, cut to 60. A tap gives 0 moves and one
            // point.
            int moves = from == to ? 0 : Mathf.Clamp(Mathf.CeilToInt(Vector2.Distance(from, to) / 0.25f), 2, 60);
            var path = new List<Vector3>();
            for (int i = 0; i <= moves; i++)
            {
                Vector2 w = moves == 0 ? from : Vector2.Lerp(from, to, (float)i / moves);
                path.Add(cam.WorldToScreenPoint(new Vector3(w.x, w.y, 0f)));
            }

            // The listener is subscribed before the first frame, so the down event is seen too.
            var events = new InputEvents(this);
            // Mouse or touches, as the game's InputController chose for this platform.
            bool mouse = InputController.Input is MouseInputController;
            // The event system would see the pointer over the weapon bar.
            EventSystem.PointerOverUI = Physics2D.OverlapPoint(from, LayerMasks.UI) != null;
            // Each path point gets one frame: a touch begins on the first and moves on the rest,
            // while the mouse is held down throughout. One more frame then releases at the last
            // point.
            for (int i = 0; i < path.Count; i++)
            {
                if (mouse)
                {
                    Input.SetMouse(path[i], true);
                }
                else
                {
                    Input.SetTouches(new UnityEngine.Touch(0, path[i], i == 0 ? TouchPhase.Began : TouchPhase.Moved));
                }
                Engine.Step();
            }
            if (mouse)
            {
                Input.SetMouse(path[path.Count - 1], false);
            }
            else
            {
                Input.SetTouches(new UnityEngine.Touch(0, path[path.Count - 1], TouchPhase.Ended));
            }
            Engine.Step();
            EventSystem.PointerOverUI = false;
            events.Report();
        }

        /// <summary>Reports what the scene's input controller made of a touch.</summary>
        private sealed class InputEvents
        {
            private readonly Player _player;
            private readonly IAbstractInput _input;
            private readonly List<string> _lines = new List<string>();
            /// <summary>
            /// Moves are only counted, with the first and last kept as text, so a long swipe
            /// reports as one line.
            /// </summary>
            private int _moves;
            private string _firstMove, _lastMove;

            public InputEvents(Player player)
            {
                _player = player;
                // A mouse controller is preferred; the touch controller is used only when none is
                // found.
                _input = (IAbstractInput)UnityEngine.Object.FindObjectOfType<MouseInputController>()
                    ?? UnityEngine.Object.FindObjectOfType<TouchInputController>();
                if (_input == null)
                {
                    return;
                }
                _input.OnTapDown += TapDown;
                _input.OnSwipeMoved += Moved;
                _input.OnSwipeFinished += Finished;
            }

            private void TapDown(Vector2 p, int finger)
            {
                _lines.Add(string.Format("OnTapDown {0} finger {1}", P(p), finger));
            }

            private void Moved(SwipePoint a, SwipePoint b, int finger)
            {
                _moves++;
                _lastMove = P(b.Point) + " -> " + P(a.Point);
                // Only the first move sets this; later moves only replace _lastMove.
                _firstMove = _firstMove ?? _lastMove;
            }

            private void Finished(InputSwipe swipe)
            {
                // Pending moves are written before the finish line to keep the order, then reset
                // so Report does not repeat them.
                if (_moves > 0)
                {
                    _lines.Add(string.Format("OnSwipeMoved x{0}, first {1}, last {2}", _moves, _firstMove, _lastMove));
                    _moves = 0;
                }
                _lines.Add(string.Format("OnSwipeFinished {0} points, from {1} to {2}", swipe.Points.Count,
                    P(swipe.FirstPoint.Point), P(swipe.LastPoint.Point)));
            }

            public void Report()
            {
                if (_input == null)
                {
                    _player.Print("input: no input controller in this scene");
                    return;
                }
                // Unsubscribing ends the listening, so later frames add nothing. Moves with no
                // finish after them are still written.
                _input.OnTapDown -= TapDown;
                _input.OnSwipeMoved -= Moved;
                _input.OnSwipeFinished -= Finished;
                if (_moves > 0)
                {
                    _lines.Add(string.Format("OnSwipeMoved x{0}, first {1}, last {2}", _moves, _firstMove, _lastMove));
                }
                string who = _input.GetType().Name;
                // With no events at all, one "nothing" line is printed.
                foreach (string l in _lines.DefaultIfEmpty("nothing"))
                {
                    _player.Print("input " + who + ": " + l);
                }
            }

            private static string P(Vector2 p)
            {
                // The invariant culture and two decimals make (1.5, -2) print as "(1.50, -2.00)"
                // everywhere.
                return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.y);
            }
        }

        /// <summary>One frame after a UI action; one more when it loaded a scene, so its Starts run.</summary>
        private void Frames()
        {
            // The scene name and camera are read before the step so a load that happens during
            // that frame can be detected.
            string scene = Application.loadedLevelName;
            Camera camera = Camera.main;
            Engine.Step();
            // A scene loaded at the end of that frame (a reload too: its camera is new) gets the frame
            // that starts it.
            if (Application.loadedLevelName != scene || camera == null)
            {
                Engine.Step();
            }
        }

        private void PrintScene(string before)
        {
            // Start-up passes null, so the first scene is always printed.
            if (Application.loadedLevelName != before)
            {
                Print("scene: " + Application.loadedLevelName);
            }
        }

        private void Print(string line)
        {
            _output.Append(line).Append('\n');
            if (_writer != null)
            {
                _writer.WriteLine(line);
                // Flushing after each line lets a reader see the output as it happens.
                _writer.Flush();
            }
        }

        private static void Need(string[] args, int count, string usage)
        {
            if (args.Length < count)
            {
                // Execute catches this and prints it as "error: usage: ...".
                throw new ArgumentException("usage: " + usage);
            }
        }

        private static float Num(string s)
        {
            // "0.5" parses the same in every locale. "0,5" throws FormatException, which Execute
            // reports as "numbers expected".
            return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
