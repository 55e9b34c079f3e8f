// The start's input and display: hands the user's typed actions to the UI through the engine's
// event system, runs the frames in between and prints what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Assets.Scripts;
using BestHTTP.SignalR.Hubs;
using garvoVo.Logic.INS.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace garvoVo.Example
{
    /// <summary>
    /// Carries out one typed line per action:
    /// click NAME | drag NAME cell X Y | drag NAME X Y | drag NAME ONTO | press INPUT | type NAME TEXT |
    /// focus true|false | notify [GAMEID] | wait SECONDS (of real time, as for the server) | show. A NAME is an object's name, optionally after names of
    /// objects above it (a/b) and with #n for the n-th of that name.
    /// </summary>
    public static class Host
    {
        public const string Usage = "click NAME | drag NAME cell X Y | drag NAME X Y | drag NAME ONTO | press INPUT | type NAME TEXT | focus true|false | notify [GAMEID] | wait SECONDS | show";

        /// <summary>The answer to a line whose number or game id can't be read.</summary>
        private const string Unreadable = "cannot read the line; the actions are: " + Usage;

        private const float Frame = 1f / 30;

        /// <summary>The directions and triggers that <c>press</c> takes, with the axis each pushes.</summary>
        private static readonly Dictionary<string, (string Axis, float Value)> Moves = new Dictionary<string, (string, float)>
        {
            ["Left"] = ("Horizontal", -1), ["Right"] = ("Horizontal", 1), ["Up"] = ("Vertical", 1), ["Down"] = ("Vertical", -1),
            ["Left Trigger"] = ("Left Trigger", 1), ["Right Trigger"] = ("Right Trigger", 1)
        };

        /// <summary>Carries out the line and lets the frames run until the screen is still; returns what it prints.</summary>
        public static string Do(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1] : "";
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    return "";
                case "show":
                    return Show();
                case "wait":
                    if (!Number(rest, out float seconds))
                    {
                        return Unreadable;
                    }
                    for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds;)
                    {
                        PlayerLoop.Step(Frame);
                        Thread.Sleep((int)(Frame * 1000));
                    }
                    break;
                case "press":
                    if (Moves.TryGetValue(rest, out (string Axis, float Value) move))
                    {
                        // An axis is pushed for one frame, as a stick or a trigger is pushed and let go.
                        Input.Axes[move.Axis] = move.Value;
                        Step();
                        Input.Axes.Remove(move.Axis);
                    }
                    else if (rest.Split('+').All(k => Enum.TryParse(k, out KeyCode _)))
                    {
                        Input.KeysDown.UnionWith(rest.Split('+').Select(Enum.Parse<KeyCode>));
                    }
                    else
                    {
                        Input.ButtonsDown.Add(rest);
                    }
                    break;
                case "focus":
                    if (!bool.TryParse(rest, out bool focus))
                    {
                        return Unreadable;
                    }
                    PlayerLoop.Broadcast("OnApplicationFocus", focus);
                    break;
                case "notify":
                    // The user opens a push notification about the game, or about no one game.
                    if (rest != "" && !Guid.TryParse(rest, out _))
                    {
                        return Unreadable;
                    }
                    OneSignal.OpenNotification(new Dictionary<string, object> { ["Id"] = rest == "" ? Guid.Empty.ToString() : rest });
                    break;
                case "click":
                case "type":
                case "drag":
                    string name = words[0] == "click" ? rest : args.FirstOrDefault() ?? "";
                    GameObject go = args.Length > 0 ? Find(name) : null;
                    if (go == null && words[0] == "click" && GUI.Buttons.Contains(name))
                    {
                        GUI.Click(name);
                        break;
                    }
                    if (go == null)
                    {
                        return name.Contains('#') && !int.TryParse(name.Split('#')[1], out _) ? Unreadable : "no " + (args.Length > 0 ? args[0] : "name") + " on the screen";
                    }
                    string error = words[0] == "click" ? Click(go) : words[0] == "type" ? Type(go, rest.Substring(args[0].Length).Trim()) : Drag(go, args.Skip(1).ToArray());
                    if (error != null)
                    {
                        return error;
                    }
                    break;
                default:
                    return "unknown action; the actions are: " + Usage;
            }
            Settle(1);
            return "";
        }

        /// <summary>
        /// Runs frames for at least the given seconds, then until the screen (its objects, their
        /// places in the tree and their texts) has stayed the same for three seconds while no command
        /// waits or runs, no action the client set for later waits and no AI player thinks, or for
        /// thirty seconds with no AI player thinking; while a call to the server waits for its reply,
        /// its frames keep to the clock.
        /// </summary>
        public static void Settle(float seconds)
        {
            var clock = Stopwatch.StartNew();
            float time = 0, still = 0, same = 0;
            int last = 0;
            while ((time < seconds || (still < 3 && same < 30)) && clock.Elapsed.TotalSeconds < 120)
            {
                for (int i = 0; i < 6; i++)
                {
                    Step();
                }
                time += 6 * Frame;
                bool thinking = Objects(Scene.Canvas).Any(go => go.name == "AIThinking");
                int now = Objects(Scene.Canvas).Aggregate(0, (h, go) => HashCode.Combine(h, go.name, go.transform.GetSiblingIndex(), go.GetComponent<Text>()?.text));
                same = now == last && !thinking ? same + 6 * Frame : 0;
                still = Idle() && !Run.Waiting ? same : 0;
                last = now;
                if (thinking)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>True when the message manager's request, display and interaction queues neither hold nor run a command.</summary>
        private static bool Idle() => new[] { "requests", "displays", "interactions" }.All(name =>
        {
            object queue = typeof(MessageManager).BaseType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MessageManager.Instance);
            return queue.GetType().GetField("Running").GetValue(queue) == null && ((ICollection)queue.GetType().GetField("Pending").GetValue(queue)).Count == 0;
        });

        /// <summary>The active objects below and at the root, depth first.</summary>
        private static IEnumerable<GameObject> Objects(GameObject root)
        {
            if (root == null || !root.activeInHierarchy)
            {
                yield break;
            }
            yield return root;
            foreach (Transform child in root.transform)
            {
                foreach (GameObject go in Objects(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        private static string Name(GameObject go) => go.name.Replace("(Clone)", "");

        /// <summary>Shown: active, on the screen, not under a faded-out group or an animation played out.</summary>
        private static bool Visible(GameObject go)
        {
            Vector3 p = go.transform.position;
            bool onScreen = Math.Abs(p.x - Screen.width / 2f) < Screen.width && Math.Abs(p.y - Screen.height / 2f) < Screen.height;
            for (Transform t = go.transform; onScreen && t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                onScreen = (group == null || !group.enabled || group.alpha > 0) && t.GetComponent<Animator>()?.State?.EndsWith("Out") != true;
            }
            return onScreen;
        }

        /// <summary>The names of the object and of the objects above it that carry the game's own components.</summary>
        private static List<string> Path(GameObject go)
        {
            var names = new List<string> { Name(go) };
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                if (Scene.Components(t.gameObject).Any(b => b.GetType().Assembly != typeof(GameObject).Assembly && !(b is Wire)))
                {
                    names.Insert(0, Name(t.gameObject));
                }
            }
            return names;
        }

        /// <summary>The visible objects whose name and the names above it match a/b/c, in screen order.</summary>
        private static List<GameObject> Matches(string name)
        {
            string[] names = name.Split('/');
            return Objects(Scene.Canvas).Where(go => Name(go) == names[^1] && Visible(go) && Above(go.transform.parent, names, names.Length - 2)).ToList();
        }

        private static bool Above(Transform t, string[] names, int i) =>
            i < 0 || (t != null && Above(t.parent, names, Name(t.gameObject) == names[i] ? i - 1 : i));

        /// <summary>The object named a/b/c or a/b/c#n, or else the control whose label shows that text (#n).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('#');
            List<GameObject> found = Matches(parts[0]);
            found = found.Count > 0 ? found : Labelled(parts[0]);
            int n = 1;
            return (parts.Length == 1 || int.TryParse(parts[1], out n)) && n > 0 && n <= found.Count ? found[n - 1] : null;
        }

        /// <summary>The controls whose label (their first text, unless that belongs to a control below them) shows the text.</summary>
        private static List<GameObject> Labelled(string text) =>
            Objects(Scene.Canvas).Where(go => go.GetComponent<Selectable>() != null && Visible(go) && go.GetComponentInChildren<Text>() is Text label
                && label.text == text && label.GetComponentInParent<Selectable>().gameObject == go).ToList();

        /// <summary>The object's name, after the name of the highest object above that makes it name it alone.</summary>
        private static string Handle(GameObject go)
        {
            List<string> names = Path(go);
            List<GameObject> found = Matches(names[^1]);
            for (int i = 0; i < names.Count - 1 && found.Count > 1; i++)
            {
                List<GameObject> more = Matches(names[i] + "/" + names[^1]);
                if (more.Count == 1)
                {
                    return names[i] + "/" + names[^1];
                }
            }
            return found.Count > 1 ? names[^1] + "#" + (found.IndexOf(go) + 1) : names[^1];
        }

        private static string Click(GameObject go)
        {
            // A mouse click moves the pointer onto the control first.
            Input.mousePosition = go.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = go.transform.position };
            if (!ExecuteEvents.Execute<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick((PointerEventData)d)))
            {
                return Name(go) + " takes no click";
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                go.GetComponent<Wire>()?.Call(toggle.isOn);
            }
            return null;
        }

        private static string Type(GameObject go, string text)
        {
            Slider slider = go.GetComponent<Slider>();
            InputField field = go.GetComponent<InputField>();
            if (slider != null)
            {
                if (!Number(text, out float value))
                {
                    return Unreadable;
                }
                slider.value = value;
                go.GetComponent<Wire>()?.Call(slider.value);
                return null;
            }
            if (field == null)
            {
                return Name(go) + " takes no text";
            }
            // A tap selects the field and focuses it, also when it is still selected from the last text.
            EventSystem.current.SetSelectedGameObject(go);
            Click(go);
            field.text = text;
            ExecuteEvents.Execute<ISubmitHandler>(go, new BaseEventData(EventSystem.current), (h, d) => h.OnSubmit(d));
            return null;
        }

        /// <summary>
        /// Drags the object as a finger would: down on its handle, past the drag distance, then to
        /// the point (or the board cell, or the named object's centre) and up. The draggers lift what
        /// they carry above the finger by their touch offset, so the finger stops that far below.
        /// </summary>
        private static string Drag(GameObject go, string[] args)
        {
            var handler = go.GetComponentsInChildren<IBeginDragHandler>().OfType<MonoBehaviour>().FirstOrDefault(h => !(h is ScrollRect) && Hit(h));
            BoardGO board = Objects(Scene.Canvas).Select(o => o.GetComponent<BoardGO>()).FirstOrDefault(b => b != null && !b.Minimap && Visible(b.gameObject));
            Vector3 target;
            if (handler == null)
            {
                return Name(go) + " cannot be dragged";
            }
            if (args.Length == 3 && args[0] == "cell" && board != null)
            {
                if (!int.TryParse(args[1], out int column) || !int.TryParse(args[2], out int row))
                {
                    return Unreadable;
                }
                target = board.GetPosition(new Coordinate(column, row));
            }
            else if (args.Length == 2 && Number(args[0], out float x))
            {
                if (!Number(args[1], out float y))
                {
                    return Unreadable;
                }
                target = new Vector3(x, y);
            }
            else if (args.Length == 1 && Find(args[0]) is GameObject onto && onto != null)
            {
                target = onto.transform.position;
            }
            else
            {
                return "drag " + Name(go) + " where?";
            }
            object offset = handler.GetType().GetField("touchOffset", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(handler);
            if (offset != null && board != null)
            {
                target -= board.transform.TransformVector((Vector3)offset);
            }
            Vector3 start = handler.transform.position;
            var data = new PointerEventData(EventSystem.current);
            GameObject h = handler.gameObject;
            Pointer(h, data, start, () => ExecuteEvents.Execute<IPointerDownHandler>(h, data, (x, d) => x.OnPointerDown((PointerEventData)d)));
            Pointer(h, data, start, () => ExecuteEvents.Execute<IBeginDragHandler>(h, data, (x, d) => x.OnBeginDrag((PointerEventData)d)));
            Pointer(h, data, start + new Vector3(30, 0), () => ExecuteEvents.Execute<IDragHandler>(h, data, (x, d) => x.OnDrag((PointerEventData)d)));
            Pointer(h, data, start + new Vector3(0, 30), () => ExecuteEvents.Execute<IDragHandler>(h, data, (x, d) => x.OnDrag((PointerEventData)d)));
            Pointer(h, data, target, () => ExecuteEvents.Execute<IDragHandler>(h, data, (x, d) => x.OnDrag((PointerEventData)d)));
            Pointer(h, data, target, () => ExecuteEvents.Execute<IEndDragHandler>(h, data, (x, d) => x.OnEndDrag((PointerEventData)d)));
            Pointer(h, data, target, () => ExecuteEvents.Execute<IPointerUpHandler>(h, data, (x, d) => x.OnPointerUp((PointerEventData)d)));
            return null;
        }

        /// <summary>
        /// True when Unity's event system would hit the drag handler: a graphic at or below it (a hit
        /// goes up to the handler) is active, enabled and a raycast target.
        /// </summary>
        private static bool Hit(Component handler) => handler.GetComponentsInChildren<Graphic>().Any(g => g.enabled && g.raycastTarget);

        private static bool Number(string text, out float number) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);

        /// <summary>Puts the pointer at the point, sends the event and runs frames for half a second.</summary>
        private static void Pointer(GameObject go, PointerEventData data, Vector3 at, Func<bool> send)
        {
            Input.mousePosition = at;
            data.position = at;
            send();
            for (int i = 0; i < 15; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Runs a frame; while a call to the server waits for its reply, only once the reply has come
        /// or a frame's time has passed on the clock, so that game time does not run ahead of the
        /// clock and a call the client times out in game time gets the server's time to answer.
        /// </summary>
        private static void Step()
        {
            SpinWait.SpinUntil(() => !Hub.Awaiting, (int)(Frame * 1000));
            PlayerLoop.Step(Frame);
        }

        /// <summary>
        /// What the screen shows: its texts, each achievement icon as unlocked (lit) or locked, the
        /// controls that take a click or text, the objects that can be dragged, the control that has
        /// the focus, and each board: the pieces at their cells, and the treasure squares (b n m f)
        /// and tokens (B N M F) of the cells they leave free.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            var controls = new List<string>();
            var drags = new List<string>();
            GameObject focus = EventSystem.current.currentSelectedGameObject;
            string focused = focus != null ? Handle(focus) : null;
            foreach (GameObject go in Objects(Scene.Canvas).Where(Visible))
            {
                Text label = go.GetComponent<Text>();
                Selectable control = go.GetComponent<Selectable>();
                if (label != null && label.enabled && label.text.Length > 0)
                {
                    text.AppendLine(string.Join("/", Path(go).Skip(1)) + ": " + label.text.Replace("\n", " "));
                }
                AchievementHolder achievement = go.GetComponent<AchievementHolder>();
                if (achievement != null)
                {
                    text.AppendLine(string.Join("/", Path(go).Skip(1)) + ": " + (achievement.Icon.color == AchievementsDisplayManager.Instance.UnlockedColor ? "unlocked" : "locked"));
                }
                if (control != null && control.interactable && (control is Button || control is Toggle || control is InputField || control is Slider))
                {
                    string caption = go.GetComponentInChildren<Text>()?.text;
                    List<GameObject> same = caption?.Any(char.IsLetter) == true && Matches(caption).Count == 0 ? Labelled(caption) : null;
                    string name = same == null || !same.Contains(go) ? Handle(go) : same.Count > 1 ? caption + "#" + (same.IndexOf(go) + 1) : caption;
                    focused = go == focus ? name : focused;
                    controls.Add(name + (control is Toggle toggle ? (toggle.isOn ? "[on]" : "[off]") : control is Slider slider ? "=" + slider.value : ""));
                }
                Component dragger = Scene.Components(go).FirstOrDefault(b => b is IBeginDragHandler && !(b is ScrollRect));
                object dragable = dragger?.GetType().GetField("dragable")?.GetValue(dragger);
                if (dragger != null && !false.Equals(dragable) && Hit(dragger))
                {
                    drags.Add(Handle(go.transform.parent.gameObject));
                }
                BoardGO board = go.GetComponent<BoardGO>();
                if (board != null && !board.Minimap && board.PlayerId != Guid.Empty)
                {
                    text.Append(Board(board));
                }
            }
            controls.AddRange(GUI.Buttons);
            return text + "click: " + string.Join(", ", controls) + "\ndrag: " + string.Join(", ", drags) + (focused != null ? "\nfocus: " + focused : "");
        }

        private static string Board(BoardGO board)
        {
            var cells = new string[9, 8];
            var pieces = new List<string>();
            foreach (Transform content in new[] { board.TreasureSquaresContent, board.TreasureTokensContent, board.TilesContent, board.AnimalsContent })
            {
                Vector2 size = ((RectTransform)content).rect.size;
                foreach (Transform item in content)
                {
                    Vector3 p = item.localPosition;
                    int x = Mathf.FloorToInt((p.x + size.x / 2) / (size.x / 9)), y = Mathf.FloorToInt((p.y + size.y / 2) / (size.y / 8));
                    TileGO tile = item.GetComponent<TileGO>();
                    if (!item.gameObject.activeSelf || x < 0 || x > 8 || y < 0 || y > 7)
                    {
                        continue;
                    }
                    string mark = tile != null ? tile.TileIndex.ToString() : content == board.TreasureTokensContent ? Name(item.gameObject).Substring(0, 1) : Name(item.gameObject).Substring(0, 1).ToLower();
                    cells[x, y] = tile != null || cells[x, y] == null || content == board.TreasureTokensContent ? mark : cells[x, y];
                    if (tile != null)
                    {
                        pieces.Add(mark + "@" + x + "," + y + (tile.Orientation > 0 ? " turned " + tile.Orientation : "") + (tile.Flipped ? " flipped" : ""));
                    }
                }
            }
            var text = new StringBuilder("board " + string.Join("/", Path(board.gameObject)) + ":\n");
            for (int y = 7; y >= 0; y--)
            {
                text.Append(y);
                for (int x = 0; x < 9; x++)
                {
                    text.Append((cells[x, y] ?? ".").PadLeft(4));
                }
                text.AppendLine();
            }
            return text + " " + string.Concat(Enumerable.Range(0, 9).Select(x => x.ToString().PadLeft(4))) + "\npieces: " + string.Join(", ", pieces) + "\n";
        }
    }
}
