// The host: plays the engine's and the phone's part. It loads the main scene, runs frames in step
// with the wall clock, feeds pointer and touch input from typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the loaded scene from a command script: Main sets up the process and the scene, Run turns
/// each command into pointer, touch, key or activity input, and Frames advances the engine in real
/// time. Resolve, Indexed and Point turn paths given in commands into objects and screen points.
/// </summary>
static class Program
{
    /// <summary>
    /// Options --data, --lang, --ggtype, --add and --video each consume the next argument; any
    /// other argument is opened as the command file, and the last such argument replaces standard
    /// input.
    /// </summary>
    static int Main(string[] args)
    {
        // The invariant culture makes float.Parse accept "0.5" and makes the :0.00 formats in
        // Describe print a dot, whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = Encoding.UTF8;
        TextReader input = Console.In;
        var adds = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": Application.persistentDataPath = Path.GetFullPath(args[++i]); break;
                case "--lang": Application.systemLanguage = args[++i] == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English; break;
                case "--ggtype": AdsActivity.ggtype = int.Parse(args[++i]); break;
                case "--add": adds.Add(args[++i]); break;
                case "--video": AdsActivity.video = args[++i]; break;
                default: input = new StreamReader(args[i]); break;
            }
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        // Set before the scene loads, so code after an await in a script resumes through
        // Engine.Context, the same queue that AdsActivity.Answer posts to.
        SynchronizationContext.SetSynchronizationContext(Engine.Context);
        // Runs GameManager's static constructor now, before any scene object exists, rather than
        // at its first use.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GameManager).TypeHandle);
        Loader.LoadScene("Main");
        // Prefabs are placed only after the scene has loaded, because Add parents UI prefabs to
        // the scene's UICanvas.
        foreach (var path in adds) Add(path);
        Frames(1, null);
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped; every other line is echoed after
            // "> " and split on spaces.
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("host: " + e.Message);
            }
        }
        return 0;
    }

    /// <summary>
    /// c[0] is the command and the rest are its arguments; each command ends with at least one
    /// frame, so its effect is processed before the next line is read.
    /// </summary>
    static void Run(string[] c)
    {
        switch (c[0])
        {
            case "wait": Frames(Seconds(c[1]), null); break;
            case "show": Show(); break;
            case "click":
                var go = Resolve(c[1]);
                // The pointer position is the target's screen point; a Button takes the click in
                // preference to an EventTrigger.
                var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(go) };
                if (go.GetComponent<Button>() is Button b) Engine.Guard(() => b.OnPointerClick(data));
                else if (go.GetComponent<EventTrigger>() is EventTrigger t && go.activeInHierarchy) Engine.Guard(() => t.OnPointerClick(data));
                else throw new ArgumentException("nothing to click at " + c[1]);
                Frames(1, null);
                break;
            case "down":
                var downAt = Trigger(c[1]);
                Engine.Guard(() => downAt.OnPointerDown(new PointerEventData(EventSystem.current) { position = ScreenPoint(Resolve(c[1])) }));
                Frames(1, null);
                break;
            case "drag":
                // The drag point is given in raw screen coordinates, not as a path.
                var to = new Vector2(float.Parse(c[2]), float.Parse(c[3]));
                var dragAt = Trigger(c[1]);
                Engine.Guard(() => dragAt.OnDrag(new PointerEventData(EventSystem.current) { position = to, dragging = true }));
                Frames(1, null);
                break;
            case "touch":
                // Every argument between the command and the last one is a point for Point, one
                // finger each, in order; the last argument is a duration in seconds.
                var points = c.Skip(1).Take(c.Length - 2).Select(Point).ToArray();
                int n = Seconds(c[c.Length - 1]);
                // Frame 0 gives Began, frames 1 to n give Stationary and frame n+1 gives Ended.
                // With 1/60 s frames, "touch 100,200 0.05" gives n = 3 and five frames: Began,
                // three Stationary, Ended.
                Frames(n + 2, f => points.Select((p, i) => new Touch { fingerId = i, position = p, phase = f == 0 ? TouchPhase.Began : f > n ? TouchPhase.Ended : TouchPhase.Stationary }).ToArray());
                Frames(1, null);
                break;
            case "swipe":
                // Points come in start/end pairs, one pair per finger; an odd last point has no
                // partner and is dropped by ends.Length / 2.
                var ends = c.Skip(1).Take(c.Length - 2).Select(Point).ToArray();
                // m is at least 1, so the fractions below never divide by zero, even for a
                // duration of 0.
                int m = Math.Max(1, Seconds(c[c.Length - 1]));
                Frames(m + 2, f => Enumerable.Range(0, ends.Length / 2).Select(i =>
                {
                    Vector2 a = ends[2 * i], z = ends[2 * i + 1];
                    // p is this frame's progress and q the previous frame's, both clamped to 0..m.
                    // For m = 2 the four frames give p = 0, 0.5, 1, 1 and q = 0, 0, 0.5, 1, so the
                    // finger moves half the swipe on each of frames 1 and 2 and has zero delta on
                    // Began and Ended.
                    float p = Math.Min(f, m) / (float)m, q = Math.Max(0, Math.Min(f - 1, m)) / (float)m;
                    var pos = Vector2.Lerp(a, z, p);
                    return new Touch { fingerId = i, position = pos, deltaPosition = pos - Vector2.Lerp(a, z, q), phase = f == 0 ? TouchPhase.Began : f > m ? TouchPhase.Ended : TouchPhase.Moved };
                }).ToArray());
                Frames(1, null);
                break;
            case "activity": AdsActivity.Answer(c[1]); Frames(1, null); break;
            // Enum.Parse throws ArgumentException for an unknown key name, which Main prints
            // before reading on.
            case "key": Input.PressKey(Enum.Parse<KeyCode>(c[1])); Frames(1, null); break;
            default: throw new ArgumentException("unknown command " + c[0]);
        }
    }

    /// <summary>Places a clone of a prefab in the scene, a UI one under UICanvas, as a scene builder would.</summary>
    static void Add(string path)
    {
        // A missing asset and an asset that is not a GameObject both end in the ArgumentException.
        var prefab = Resources.Load(path) as GameObject ?? throw new ArgumentException("no prefab at " + path);
        var go = UnityEngine.Object.Instantiate(prefab);
        // With worldPositionStays false the prefab keeps its own local position and scale under
        // the canvas; an object without a RectTransform stays at the scene root.
        if (go.transform is RectTransform) go.transform.SetParent(GameObject.Find("UICanvas").transform, false);
    }

    /// <summary>
    /// Rounds seconds to whole frames: "0.1" at 1/60 s is 6 frames, and "0" gives no frame at all.
    /// </summary>
    static int Seconds(string s) => (int)Math.Round(float.Parse(s) / Engine.FrameTime);

    /// <summary>Runs frames, each 1/60 s of engine time, no faster than the wall clock.</summary>
    static void Frames(int count, Func<int, Touch[]> touches)
    {
        // The stopwatch times the whole batch, so after a slow frame the following frames skip
        // their sleep until the batch is back on schedule.
        var clock = Stopwatch.StartNew();
        for (int f = 0; f < count; f++)
        {
            Input.SetTouches(touches?.Invoke(f) ?? new Touch[0]);
            Engine.Step();
            // ahead is how far frame f+1's due time, (f + 1) * FrameTime ms after the start, lies
            // beyond the wall clock; only gaps over 1 ms are slept.
            var ahead = (f + 1) * Engine.FrameTime * 1000 - clock.Elapsed.TotalMilliseconds;
            if (ahead > 1) Thread.Sleep((int)ahead);
        }
        Input.SetTouches();
        Console.Out.Flush();
    }

    static EventTrigger Trigger(string path) =>
        Resolve(path).GetComponent<EventTrigger>() ?? throw new ArgumentException("no EventTrigger at " + path);

    /// <summary>A full scene path, or the end of one that only one active object has. A step
    /// `Name[i]` is the i-th child named Name of its parent (from 0, in sibling order).</summary>
    static GameObject Resolve(string path)
    {
        var all = new List<GameObject>();
        // Every object under each root is collected, inactive ones too; the filter below keeps
        // only active ones.
        foreach (var r in Engine.Roots()) Collect(r.transform, all);
        // A path fits a full scene path or any ending of one that starts after a slash, so "Btn"
        // fits "UICanvas/Panel/Btn" but not "UICanvas/MyBtn".
        bool Fits(string p) => p == path || p.EndsWith("/" + path);
        var hits = all.Where(g => g.activeInHierarchy && (Fits(Engine.PathOf(g)) || Fits(Indexed(g.transform)))).ToList();
        // An exact match wins over suffix matches: with objects at "A/B" and "X/A/B", the path
        // "A/B" hits both but returns the first.
        var exact = hits.Where(g => Engine.PathOf(g) == path || Indexed(g.transform) == path).ToList();
        if (exact.Count == 1) return exact[0];
        if (hits.Count == 1) return hits[0];
        throw new ArgumentException(hits.Count == 0 ? "no active object at " + path : "more than one object at " + path);
    }

    /// <summary>The path with "[i]" after each name that siblings share, i counting those siblings.</summary>
    static string Indexed(Transform t)
    {
        // The index counts only siblings that share the name: children Item, Label, Item become
        // Item[0], Label, Item[1], and a name held by one sibling gets no index.
        string Part(Transform x)
        {
            if (x.parent == null) return x.name;
            var same = x.parent.Cast<Transform>().Where(s => s.name == x.name).ToList();
            return same.Count > 1 ? $"{x.name}[{same.IndexOf(x)}]" : x.name;
        }
        var path = Part(t);
        while ((t = t.parent) != null) path = Part(t) + "/" + path;
        return path;
    }

    static void Collect(Transform t, List<GameObject> all)
    {
        all.Add(t.gameObject);
        foreach (Transform ch in t) Collect(ch, all);
    }

    /// <summary>"X,Y", or "@PATH" (optionally "@PATH+DX,DY") for the screen point of an object.</summary>
    static Vector2 Point(string s)
    {
        if (!s.StartsWith("@"))
        {
            var xy = s.Split(',');
            return new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
        }
        // The '@' sits at index 0, so plus > 0 exactly when an offset follows. The offset is
        // parsed by Point itself as "DX,DY" and added, so "@Panel/Btn+10,-5" adds (10, -5) to the
        // button's point.
        var plus = s.LastIndexOf('+');
        var basePoint = ScreenPoint(Resolve(plus > 0 ? s.Substring(1, plus - 1) : s.Substring(1)));
        return plus > 0 ? basePoint + Point(s.Substring(plus + 1)) : basePoint;
    }

    /// <summary>
    /// A UI object's world position is used directly as its screen point; other objects are
    /// projected through Camera.main.
    /// </summary>
    static Vector2 ScreenPoint(GameObject go) =>
        go.transform is RectTransform ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);

    /// <summary>One line per active UI object under UICanvas that shows something.</summary>
    static void Show()
    {
        var canvas = GameObject.Find("UICanvas");
        var sb = new StringBuilder("--- screen\n");
        if (canvas != null) Describe(canvas.transform, sb);
        Console.Write(sb.Append("---\n").ToString());
    }

    static void Describe(Transform t, StringBuilder sb)
    {
        // An inactive object's whole subtree is left out.
        if (!t.gameObject.activeInHierarchy) return;
        var parts = new List<string>();
        foreach (var c in Engine.ComponentsOf(t.gameObject))
        {
            switch (c)
            {
                // Empty texts, fully filled images and interactable buttons add nothing; line
                // breaks inside texts are printed as \n, so each object stays on one line.
                case TMP_Text tmp when tmp.text != "": parts.Add($"\"{tmp.text.Replace("\n", "\\n")}\""); break;
                case Text txt when txt.text != "": parts.Add($"\"{txt.text.Replace("\n", "\\n")}\""); break;
                case Image img:
                    if (img.sprite != null) parts.Add("sprite=" + img.sprite.name);
                    if (img.fillAmount < 1) parts.Add($"fill={img.fillAmount:0.00}");
                    break;
                case RawImage raw when raw.texture != null: parts.Add("texture=" + raw.texture.name); break;
                case Slider sl: parts.Add($"value={sl.value:0.00}"); break;
                case Button btn when !btn.interactable: parts.Add("[locked]"); break;
            }
        }
        // An object that shows nothing prints no line, but its children are still described.
        if (parts.Count > 0) sb.Append(Indexed(t)).Append("  ").Append(string.Join(" ", parts)).Append('\n');
        foreach (Transform ch in t) Describe(ch, sb);
    }
}
