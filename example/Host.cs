// The host: plays the engine's part. It builds the scene, runs frames, delivers the input commands read
// from stdin (one a line) and prints the screen on `show`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;

public static class Host
{
    /// <summary>
    /// Environment variable naming the folder that becomes Application.persistentDataPath. When it
    /// is unset, a folder "ourgalaxy-data" under the working directory is used, made absolute by
    /// Path.GetFullPath.
    /// </summary>
    public const string DataFolderVariable = "OURGALAXY_DATA";
    /// <summary>
    /// Seconds of simulated time per frame. Every RunFor and RunFrame call in this class steps by
    /// it, so RunFor(0.5f, FrameTime) covers ten frames.
    /// </summary>
    private const float FrameTime = 0.05f;

    public static void Main()
    {
        // Reads commands from standard input until quit or end of input.
        Run(Console.In);
    }

    /// <summary>Starts the application, then carries out each command until quit or the end of input.</summary>
    public static void Run(TextReader input)
    {
        // Engine state, screen size, night vision and the data folder are all set before
        // Scene.Build, so each run starts from the same settings whatever the previous run left
        // behind.
        EngineLoop.Reset();
        Utility.NightVision = false;
        Screen.width = 1280;
        Screen.height = 800;
        Screen.dpi = 96;
        Application.persistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable(DataFolderVariable) ?? "ourgalaxy-data");
        // CreateDirectory does nothing when the folder already exists, so reusing a data folder
        // between runs is fine.
        Directory.CreateDirectory(Application.persistentDataPath);
        Scene.Build();
        // Half a second (ten frames) runs before the first command is read, so the scene's
        // start-up frames happen before any input.
        EngineLoop.RunFor(0.5f, FrameTime);
        string line;
        while ((line = input.ReadLine()) != null)
        {
            // Splits the line into words, keeping a double-quoted run as one word without its
            // quotes. For example, `type "Search Field" "M 31"` gives type, Search Field and M 31.
            // An unclosed quote such as `"abc` matches the second alternative, so the quote stays
            // in the word.
            var args = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            // Blank lines and lines whose first word starts with # are skipped as comments.
            if (args.Length == 0 || args[0].StartsWith("#"))
                continue;
            if (args[0] == "quit")
                break;
            // Any exception from a command is printed with the command name, and reading goes on
            // with the next line. This includes a missing argument, which raises
            // IndexOutOfRangeException, and a number that fails to parse.
            try
            {
                Execute(args);
            }
            catch (Exception e)
            {
                Console.WriteLine($"error: {args[0]}: {e.Message}");
            }
        }
        EngineLoop.Quit();
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
    /// </summary>
    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    private static void Execute(string[] args)
    {
        // args[0] is the command and the rest are its arguments, each read by position; a missing
        // one throws and is reported by Run.
        switch (args[0])
        {
            case "click":
                // An optional third word names a TextMeshPro link to press instead of the object's
                // centre.
                Click(Find(args[1]), args.Length > 2 ? args[2] : null);
                break;
            case "drag":
                Drag(Find(args[1]), Number(args[2]), Number(args[3]));
                break;
            case "hold":
                var held = Find(args[1]);
                // Pointer down, then the given number of seconds of frames, then pointer up and
                // one frame. No click event follows, unlike click.
                var data = Press(held, null);
                EngineLoop.RunFor(Number(args[2]), FrameTime);
                Send<IPointerUpHandler>(held, data, (h, d) => h.OnPointerUp(d));
                EngineLoop.RunFrame(FrameTime);
                break;
            case "scroll":
                Input.scrollWheel = Number(args[1]);
                EngineLoop.RunFrame(FrameTime);
                break;
            case "type":
                var go = Find(args[1]);
                var text = args.Length > 2 ? args[2] : "";
                // A legacy InputField is tried first, then TMP_InputField. onEndEdit is invoked
                // directly, so its listeners run as if the user had finished typing.
                if (go.GetComponent<InputField>() is InputField field)
                {
                    field.text = text;
                    field.onEndEdit.Invoke(text);
                }
                else
                {
                    var tmpField = go.GetComponent<TMP_InputField>() ?? throw new Exception("no input field at " + args[1]);
                    tmpField.text = text;
                    tmpField.onEndEdit.Invoke(text);
                }
                EngineLoop.RunFor(0.5f, FrameTime);
                break;
            case "slide":
                (Find(args[1]).GetComponentInChildren<Slider>() ?? throw new Exception("no slider at " + args[1])).value = Number(args[2]);
                EngineLoop.RunFor(0.5f, FrameTime);
                break;
            case "wait":
                EngineLoop.RunFor(Number(args[1]), FrameTime);
                break;
            case "show":
                Show(Console.Out);
                break;
            default:
                throw new Exception("unknown command");
        }
    }

    // Paths: names joined by '/' from a root object; Name[i] is the i-th shown child of that name (from 1).
    // Without an index, the first child of that name through which the rest of the path leads is taken.

    public static GameObject Find(string path)
    {
        // Search starts from the engine's root objects with the first path segment. If no chain of
        // shown objects matches the whole path, an exception is thrown.
        var t = Find(EngineLoop.Roots.Select(r => r.transform), path.Split('/'), 0) ?? throw new Exception("nothing shown at " + path);
        // Objects that are active themselves can still be hidden by an inactive ancestor, so the
        // result's activeInHierarchy is checked too.
        if (!t.gameObject.activeInHierarchy)
            throw new Exception("not shown: " + path);
        return t.gameObject;
    }

    /// <summary>
    /// Depth-first search with backtracking. At each depth the candidates are filtered by name and
    /// activeSelf (and by index when [n] is given). Each remaining candidate is tried in order, and
    /// the next one is tried when the rest of the path fails beneath it. For example, with two
    /// shown "Cell" children where only the second has a "Label", "Cell/Label" resolves to the
    /// second.
    /// </summary>
    private static Transform Find(IEnumerable<Transform> candidates, string[] parts, int depth)
    {
        var m = Regex.Match(parts[depth], @"^(.*)\[(\d+)\]$");
        var name = m.Success ? m.Groups[1].Value : parts[depth];
        var matches = candidates.Where(c => c.name == name && c.gameObject.activeSelf).ToList();
        if (m.Success)
            matches = matches.Skip(int.Parse(m.Groups[2].Value) - 1).Take(1).ToList();
        foreach (var t in matches)
        {
            var found = depth == parts.Length - 1 ? t : Find(t.Children, parts, depth + 1);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Produces a path segment in the form Find reads. [n] is added only when more than one shown
    /// sibling shares the name, counted among shown siblings from 1, so a line printed by show can
    /// be fed back to Find.
    /// </summary>
    private static string PathName(Transform t)
    {
        var siblings = (t.parent == null ? EngineLoop.Roots.Select(r => r.transform) : t.parent.Children)
            .Where(c => c.name == t.name && c.gameObject.activeSelf).ToList();
        return siblings.Count > 1 ? $"{t.name}[{siblings.IndexOf(t) + 1}]" : t.name;
    }

    // Pointer events, each sent to the nearest object up the tree that handles it

    private static bool Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
    {
        // Walks from the object up through its parents. The first object with a matching component
        // gets the event, and data.pointerClick is set to that object. Returns false when no
        // object up to the root handles it.
        for (var t = go.transform; t != null; t = t.parent)
        {
            // A component that is not a Behaviour makes the cast null, and null != false is true,
            // so it always counts as enabled.
            var handler = t.gameObject.GetComponents<T>().FirstOrDefault(h => (h as Behaviour)?.enabled != false);
            if (handler != null)
            {
                data.pointerClick = t.gameObject;
                call(handler, data);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the screen point to press: the rect's centre, or, for a link, the centre of the
    /// link's first character.
    /// </summary>
    private static Vector2 CenterOf(GameObject go, string link)
    {
        if (link == null)
            return go.GetComponent<RectTransform>().ScreenRect().center;
        var text = go.GetComponent<TMP_Text>() ?? throw new Exception("no text at " + go.name);
        var info = text.textInfo.linkInfo.FirstOrDefault(l => l.GetLinkID() == link);
        // FirstOrDefault on the struct array gives a default LinkInfo when no ID matches, and its
        // null linkId marks that case.
        if (info.linkId == null)
            throw new Exception("no link " + link);
        return text.CharacterScreenRect(info.linkTextfirstCharacterIndex).center;
    }

    /// <summary>
    /// Sets both the event position and Input.mousePosition, so scripts reading either see the same
    /// point. The returned data is reused by the later events of the same gesture.
    /// </summary>
    private static PointerEventData Press(GameObject go, string link)
    {
        var data = new PointerEventData {position = CenterOf(go, link)};
        Input.mousePosition = data.position;
        Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
        return data;
    }

    /// <summary>
    /// Sends pointer down, pointer up and click at one point, then runs half a second. A click
    /// nobody handles is printed but is not an error.
    /// </summary>
    private static void Click(GameObject go, string link)
    {
        var data = Press(go, link);
        Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
        if (!Send<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick(d)))
            Console.WriteLine("nothing handles a click at " + go.name);
        EngineLoop.RunFor(0.5f, FrameTime);
    }

    /// <summary>
    /// Sends one drag at the press point with no delta, then one at the offset with delta (dx, dy),
    /// then pointer up and one frame. For example, a press at (640, 400) with drag 100 -50 ends at
    /// (740, 350).
    /// </summary>
    private static void Drag(GameObject go, float dx, float dy)
    {
        var data = Press(go, null);
        var start = data.position;
        Send<IDragHandler>(go, data, (h, d) => h.OnDrag(d));
        data.position = start + new Vector2(dx, dy);
        data.delta = new Vector2(dx, dy);
        Input.mousePosition = data.position;
        Send<IDragHandler>(go, data, (h, d) => h.OnDrag(d));
        Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
        EngineLoop.RunFrame(FrameTime);
    }

    // The screen

    private static string Describe(GameObject go)
    {
        // Each line starts with the object's path segment, so it can be used in a Find path.
        var parts = new List<string> {PathName(go.transform)};
        // The first non-null text among the four component kinds, checked in this order.
        var text = go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text ??
            go.GetComponent<InputField>()?.text ?? go.GetComponent<TMP_InputField>()?.text;
        if (!string.IsNullOrEmpty(text))
            parts.Add("\"" + text.Replace("\n", "\\n") + "\"");
        if (go.GetComponent<Selectable>() is Selectable s && !s.interactable)
            parts.Add("[off]");
        // At most one decimal is shown: 0.46 prints as "0.5" and 2 prints as "2".
        if (go.GetComponent<Slider>() is Slider slider)
            parts.Add($"value {slider.value:0.#}");
        // Only an enabled image with a sprite is listed, with the sprite name and the screen
        // centre of the object's rect.
        if (go.GetComponent<Image>() is Image image && image.enabled && image.sprite != null)
            parts.Add("<" + image.sprite.name + "> @" + go.GetComponent<RectTransform>().ScreenRect().center);
        // points2 holds two points per segment, so 8 points print as 4 segments.
        if (go.GetComponent<VectorObject2D>()?.vectorLine is VectorLine line && line.active)
            parts.Add($"({line.points2.Count / 2} segments) {{{Hex(line.color)}}}");
        // The colour is printed only when it is not white and not fully transparent.
        if (go.GetComponent<Graphic>() is Graphic g && g.color != Color.white && g.color.a > 0)
            parts.Add("{" + Hex(g.color) + "}");
        return string.Join(" ", parts);
    }

    private static void ShowTree(TextWriter w, Transform t, int depth)
    {
        // An inactive object hides its whole subtree from the listing.
        if (!t.gameObject.activeSelf)
            return;
        // Indentation is two spaces per level below Canvas.
        w.WriteLine(new string(' ', depth * 2) + Describe(t.gameObject));
        foreach (var child in t.Children.ToList())
            ShowTree(w, child, depth + 1);
    }

    /// <summary>
    /// Each channel is scaled to 0–255, rounded and written as two hex digits; alpha is dropped.
    /// For example, r = 0.5 gives 127.5, which rounds to 128, written as 80.
    /// </summary>
    private static string Hex(Color c) =>
        $"#{(int)Math.Round(c.r * 255):X2}{(int)Math.Round(c.g * 255):X2}{(int)Math.Round(c.b * 255):X2}";

    public static void Show(TextWriter w)
    {
        // Find throws when Canvas is not shown, so show then prints nothing.
        ShowTree(w, Find("Canvas").transform, 0);
        var og = OurGalaxy.instance;
        var cam = og.cameraComp.transform;
        w.WriteLine("3D view:");
        w.WriteLine($"  camera {cam.position} up {cam.up} target {og.targetObj.transform.position} fov {og.cameraComp.fieldOfView:F0}");
        // Only structure objects active themselves are named, in child order.
        var shown = og.galaxyObj.transform.Children.Where(c => c.gameObject.activeSelf).Select(c => c.name);
        w.WriteLine("  structure: " + string.Join(", ", shown));
        var particles = og.dsoParticleSystem.Particles;
        // The largest of the x and y start sizes over all particles, or 0 when there are none.
        var largest = particles.Length == 0 ? 0 : particles.Max(p => Math.Max(p.startSize3D.x, p.startSize3D.y));
        w.WriteLine($"  particles: {particles.Length}, largest {largest:0.###}");
        // Every label child is listed, active or not, with its colour and world position.
        foreach (var label in og.labelsObj.transform.Children.Select(c => c.GetComponent<TMP_Text>()))
            w.WriteLine($"  label \"{label.text}\" {Hex(label.color)} at {label.transform.position}");
    }
}
