// The console player: runs the frames and takes a player's clicks and eyes as typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zensator.DreamHistory;

namespace DreamHistory.Example
{
    /// <summary>
    /// Each command line advances the game by one frame of FrameTime at most; wait runs many frames
    /// instead, and show only prints.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// One frame is 0.05 seconds, so twenty frames make one second of game time.
        /// </summary>
        public const float FrameTime = 0.05f;
        readonly TextWriter _out;

        /// <summary>
        /// Application.quitting sets Quit, and both Wait and Program's read loop stop once it is
        /// set.
        /// </summary>
        public bool Quit { get; private set; }

        /// <summary>Builds the scene and runs its first frame, which opens the lobby.</summary>
        public Player(TextWriter output)
        {
            _out = output;
            // The handler is subscribed before the scene is built and its first frame runs, so a
            // quit raised during either still sets Quit.
            Application.quitting += () => Quit = true;
            Scene.Build();
            Engine.Frame(FrameTime);
        }

        public void Run(string line)
        {
            // Runs of spaces are dropped, so "tap  Jige" gives the words tap and Jige; tabs are
            // not separators.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # run no frame.
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            // Commands that break out of the switch get one frame so their input takes effect.
            // Show, wait and unknown commands return without one. A missing argument throws here,
            // and Program's loop prints the error.
            switch (words[0])
            {
                case "show": Show(); return;
                case "call": Call(words[1], words.Skip(2).ToArray()); break;
                case "type": Type(words[1], string.Join(" ", words.Skip(2))); break;
                case "select": EventSystem.current.SetSelectedGameObject(Find(words[1])); break;
                case "tap": Tap(words[1]); break;
                case "drag": Drag(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)); break;
                case "wheel":
                    // DhCameraController subtracts this y value from the orthographic size while
                    // camera actions are on, so "wheel 2" zooms in by two units.
                    Input.mouseScrollDelta = new Vector2(0, float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); return;
                default: _out.WriteLine($"unknown command: {words[0]}"); return;
            }
            Engine.Frame(FrameTime);
        }

        /// <summary>Runs frames for the time given, at game speed.</summary>
        public void Wait(float seconds)
        {
            // Wait steps t by FrameTime, so "wait 1" runs about twenty frames and "wait 0" runs
            // none.
            for (float t = 0; t < seconds && !Quit; t += FrameTime)
            {
                Engine.Frame(FrameTime);
                // Sleeping 50 ms per frame keeps real time close to game time.
                Thread.Sleep((int)(FrameTime * 1000));
            }
        }

        /// <summary>
        /// Matches the short type name over every component, inactive ones included. Sorting on
        /// !activeInHierarchy puts active objects first, because false orders before true. Throws
        /// ArgumentException when nothing matches.
        /// </summary>
        static Component Live(string typeName)
            => UnityEngine.Object.FindObjectsOfType<Component>(true).Where(c => c.GetType().Name == typeName)
                .OrderBy(c => !c.gameObject.activeInHierarchy).FirstOrDefault()
                ?? throw new ArgumentException($"no {typeName} in the scene");

        /// <summary>An object by name, then a path under it whose numbers pick children by index.</summary>
        static GameObject Find(string path)
        {
            // "ItemWindow/Slot0/1" finds the first object named ItemWindow, preferring active
            // ones, then its child Slot0 by name, then that object's child at index 1. An
            // unmatched first name makes First throw.
            var parts = path.Split('/');
            var t = UnityEngine.Object.FindObjectsOfType<Transform>(true).OrderBy(c => !c.gameObject.activeInHierarchy).First(c => c.name == parts[0]);
            foreach (var part in parts.Skip(1))
                t = int.TryParse(part, out var index) ? t.GetChild(index) : t.Find(part);
            return t.gameObject;
        }

        void Call(string target, string[] args)
        {
            // "DhWindow_MainGame.OnClickDescript_Open" splits at the last dot into the component's
            // type name and the method name.
            var dot = target.LastIndexOf('.');
            var component = Live(target.Substring(0, dot));
            // Takes the first public method of that name whose parameter count fits the arguments:
            // no fewer than its required parameters and no more than all of them.
            var method = component.GetType().GetMethods().First(m => m.Name == target.Substring(dot + 1)
                && args.Length <= m.GetParameters().Length && args.Length >= m.GetParameters().Count(p => !p.IsOptional));
            var parameters = method.GetParameters();
            // Parameters past the given arguments take their declared defaults.
            var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            var result = method.Invoke(component, values);
            // Only bool results are printed.
            if (method.ReturnType == typeof(bool)) _out.WriteLine($"{target}: {result}");
        }

        /// <summary>
        /// "Item" for an eItemType parameter parses by name, and "3" for an int becomes 3 in the
        /// invariant culture. GameObject and component parameters take a Find path.
        /// </summary>
        static object Convert(string text, System.Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(GameObject)) return Find(text);
            if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Types into the InputField (or moves the Slider) at Type.field.field.</summary>
        static void Type(string path, string text)
        {
            // "DhWindow_Lobby.LoginPopup.UserID" takes the live DhWindow_Lobby, then its public
            // field LoginPopup, then that object's field UserID. The last value must be a Slider
            // or an InputField, or the cast throws.
            var names = path.Split('.');
            object value = Live(names[0]);
            foreach (var name in names.Skip(1))
                value = value.GetType().GetField(name).GetValue(value);
            if (value is Slider slider) slider.value = float.Parse(text, CultureInfo.InvariantCulture);
            else ((InputField)value).text = text;
        }

        void Tap(string name)
        {
            // Only active stage objects are searched. The press lasts this one frame, and the
            // release is seen in the frame Run adds after the command.
            var target = UnityEngine.Object.FindObjectsOfType<DhStageObject>(false).First(o => o.name == name);
            var point = DhScene_MainGame.Instance.UnityCamera.WorldToScreenPoint(target.transform.position);
            _out.WriteLine($"tap {name} at ({point.x:0}, {point.y:0})");
            Input.mousePosition = point;
            Input.SetMouseButton(0, true);
            Engine.Frame(FrameTime);
            Input.SetMouseButton(0, false);
        }

        /// <summary>Presses near the corner, moves by (dx, dy) pixels over ten frames and lets go.</summary>
        static void Drag(float dx, float dy)
        {
            // For "drag 100 0", the first frame sees the press at (20, 20) and each later frame
            // sees a further tenth of the move: (30, 20), then (40, 20), up to (120, 20). The
            // release is seen in Run's following frame.
            var start = new Vector3(20, 20, 0);
            Input.mousePosition = start;
            Input.SetMouseButton(0, true);
            for (int i = 1; i <= 10; i++)
            {
                Engine.Frame(FrameTime);
                Input.mousePosition = start + new Vector3(dx, dy, 0) * (i / 10f);
            }
            // One more pressed frame lets the last position be read before the release.
            Engine.Frame(FrameTime);
            Input.SetMouseButton(0, false);
        }

        /// <summary>The active UI with its values, the stage objects in view, and the music.</summary>
        public void Show()
        {
            // An object that is not activeSelf is skipped with its whole subtree. Each depth adds
            // two spaces, and only Text, Image sprite, InputField and Slider values are printed.
            void Print(Transform t, int depth)
            {
                if (!t.gameObject.activeSelf) return;
                var values = t.gameObject.GetComponents<Component>()
                    .Select(c => c switch
                    {
                        Text text => $"\"{text.text}\"",
                        Image image => image.sprite ? $"[{image.sprite.name}]" : "",
                        InputField input => $"<{input.text}>",
                        Slider slider => $"{slider.value:0.##} ({slider.minValue:0.##}..{slider.maxValue:0.##})",
                        _ => "",
                    }).Where(v => v != "");
                // TrimEnd drops the trailing space after a name that has no values.
                _out.WriteLine($"{new string(' ', depth * 2)}{t.name} {string.Join(" ", values)}".TrimEnd());
                foreach (Transform child in t)
                    Print(child, depth + 1);
            }
            Print(DhRoot.Instance.Manager.MainCanvas.transform, 0);

            var camera = DhRoot.Instance.Manager.MainCanvas.worldCamera;
            // Stage objects are listed only while the canvas camera is the main game's camera.
            // When neither exists, both sides are null and compare equal, so the `&& camera` test
            // is what skips the block.
            if (camera == DhScene_MainGame.Instance?.Camera && camera)
            {
                _out.WriteLine($"camera {camera.transform.position} size {camera.orthographicSize:0.##}");
                foreach (var obj in UnityEngine.Object.FindObjectsOfType<DhStageObject>(false))
                {
                    var p = camera.WorldToScreenPoint(obj.transform.position);
                    // Only points inside the screen rectangle, edges included, are printed.
                    if (p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height)
                        _out.WriteLine($"  {obj.name} ({p.x:0}, {p.y:0})");
                }
            }
            _out.WriteLine(NetworkManager.isLogin ? $"user {DhNetDataCenter.NetUser.UserId} ({DhNetDataCenter.NetUser.Name})" : "guest");
            // Sources that are playing and looping are reported as music.
            foreach (var music in UnityEngine.Object.FindObjectsOfType<AudioSource>(false).Where(a => a.isPlaying && a.loop))
                _out.WriteLine($"music {music.clip.name}");
        }
    }
}
