// The example host: it does the engine's part for the game's scripts on the engine stand-in. It
// builds the scenes they load, runs the frames at 30 a second on a portrait screen, and turns typed
// commands into touches, keys and clicks. "show" prints what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[assembly: InternalsVisibleTo("Wordfit.Tests")]

public class WordfitHost
{
    /// <summary>
    /// Printed once at start and again for any unknown command word. X and Y are screen pixels on
    /// the 1080 by 1920 screen, as Show prints them.
    /// </summary>
    public static readonly string Help =
        "commands: show | click NAME | down X Y | move X Y | up X Y | drag X1 Y1 X2 Y2 | back | wait SECONDS | load SCENE | set FIELD VALUE";

    /// <summary>
    /// The point of the previous touch, shared by Touch, Drag and Click, so that a Moved or Ended
    /// touch can carry its deltaPosition from it.
    /// </summary>
    private Vector2 lastTouch;

    public WordfitHost(string dataFolder)
    {
        // The engine is reset first so that each new host, such as one per test, starts without
        // the objects and state of an earlier one.
        Engine.Reset();
        Directory.CreateDirectory(dataFolder);
        // The folder is turned into a full path against the current directory, so later changes of
        // directory do not move where saves go.
        Application.persistentDataPath = System.IO.Path.GetFullPath(dataFolder);
        // The screen size is set before any scene is built, because Build sizes and centres each
        // canvas from Screen.width and Screen.height.
        Screen.width = 1080;
        Screen.height = 1920;
        WordfitScenes.Register();
        Engine.LoadSceneNow("SceneMainMenu");
        // One frame lets the main menu's scripts run before the first Show.
        Frames(1);
    }

    /// <summary>
    /// Once a script asks to quit, Frames stops running frames and Main stops reading commands.
    /// </summary>
    public bool HasQuit { get { return Engine.quitRequested; } }

    public static void Main(string[] args)
    {
        // UTF-8 without a byte order mark, so the first line of output does not start with BOM
        // bytes.
        Console.OutputEncoding = new UTF8Encoding(false);
        WordfitHost host = new WordfitHost(args.Length > 0 ? args[0] : "wordfit-data");
        Console.WriteLine(Help);
        Console.Write(host.Show());
        string line;
        // The loop ends on a quit or at the end of input, when ReadLine returns null.
        while (!host.HasQuit && (line = Console.ReadLine()) != null)
        {
            host.Run(line);
        }
    }

    /// <summary>Runs frames; a frame that loads a scene is followed by one more, so the new scene starts.</summary>
    public void Frames(int count)
    {
        // A count of zero or less runs nothing. A quit ends the loop early.
        for (int i = 0; i < count && !HasQuit; i++)
        {
            int scenes = Engine.scenesLoaded;
            Engine.RunFrame();
            // Only one extra frame is run, so a scene loaded during that extra frame gets no
            // further one. For example, Frames(3) with a load in the second frame runs 4 engine
            // frames.
            if (scenes != Engine.scenesLoaded) Engine.RunFrame();
        }
    }

    public void Run(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless and a blank line does
        // nothing.
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // Numbers are read with the invariant culture, so the decimal point is always '.'. A
        // missing word or a word that is not a number throws here.
        Func<int, float> num = i => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "show": Console.Write(Show()); break;
            case "click": Click(w[1]); break;
            case "down": Touch(TouchPhase.Began, num(1), num(2)); break;
            case "move": Touch(TouchPhase.Moved, num(1), num(2)); break;
            case "up": Touch(TouchPhase.Ended, num(1), num(2)); break;
            case "drag": Drag(num(1), num(2), num(3), num(4)); break;
            case "back": Back(); break;
            // Seconds become frames at 30 a second: "wait 1.5" runs 45 frames, and "wait 0.01"
            // rounds to 0 and runs none.
            case "wait": Frames((int)Math.Round(num(1) * 30)); break;
            // The load goes through SceneManager, as a script's would. Frames then adds the
            // follow-up frame once the load has taken effect.
            case "load": UnityEngine.SceneManagement.SceneManager.LoadScene(w[1]); Frames(1); break;
            case "set": Set(w[1], w[2]); break;
            default: Console.WriteLine(Help); break;
        }
    }

    // ================================================= INPUT

    /// <summary>One frame with the touch in that phase at the screen point.</summary>
    public void Touch(TouchPhase phase, float x, float y)
    {
        Vector2 point = new Vector2(x, y);
        // There is always a single finger, id 0. A Began touch has zero delta, while later phases
        // measure from lastTouch: "down 100 200" then "move 130 260" gives a delta of (30, 60).
        Input.touches.Add(new Touch { fingerId = 0, phase = phase, position = point, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : point - lastTouch });
        lastTouch = point;
        Frames(1);
    }

    public void Drag(float x1, float y1, float x2, float y2)
    {
        // Eight moves split the way evenly: dragging from (0,0) to (800,400) passes (100,50),
        // (200,100) … (800,400). The last move lands on the end point, so the Ended touch has zero
        // delta, and a drag takes at least 10 frames.
        const int steps = 8;
        Touch(TouchPhase.Began, x1, y1);
        for (int i = 1; i <= steps; i++) Touch(TouchPhase.Moved, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
        Touch(TouchPhase.Ended, x2, y2);
    }

    public void Back()
    {
        // The back command is the Escape key down for one frame.
        Input.keysDown.Add(KeyCode.Escape);
        Frames(1);
    }

    /// <summary>Pointer down on the button with a touch on it, then pointer up and its click on the next frame.</summary>
    public bool Click(string name)
    {
        // Names need not be unique, so the first live Button with that exact name is the one
        // clicked.
        Button button = Engine.LiveComponents().OfType<Button>().FirstOrDefault(b => b.name == name);
        if (button == null)
        {
            Console.WriteLine("no button " + name + " on screen");
            return false;
        }
        // The button's transform position is used as the screen point for the touch.
        Vector2 center = button.transform.position;
        EventSystem.SendPointer(button.gameObject, EventTriggerType.PointerDown);
        Touch(TouchPhase.Began, center.x, center.y);
        // The pointer-down frame may have destroyed the button, for example by loading a scene. In
        // that case the button compares as null, and the up and the click are skipped while Click
        // still reports success.
        if (button == null) return true;
        EventSystem.SendPointer(button.gameObject, EventTriggerType.PointerUp);
        // The click is invoked directly, after the pointer up and before the frame of the Ended
        // touch, so its handler runs before that frame's scripts.
        button.onClick.Invoke();
        Touch(TouchPhase.Ended, center.x, center.y);
        return true;
    }

    /// <summary>Sets a public field of a script of the scene, as the inspector does.</summary>
    public void Set(string field, string value)
    {
        // Only scripts whose root is not kept across loads are searched, so objects carried over
        // from earlier scenes are left alone.
        foreach (MonoBehaviour script in Engine.LiveComponents().OfType<MonoBehaviour>().Where(b => !b.transform.Root.gameObject.keepOnLoad))
        {
            FieldInfo f = script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
            // Only fields declared by types in the global namespace count, so public fields
            // declared by the engine's own classes are never set.
            if (f == null || f.DeclaringType.Namespace != null) continue;
            // Enums are parsed by name, ignoring case: "set selectedDiffType easy" gives EASY.
            // Other values go through Convert with the invariant culture, as in "set numLines 12".
            // A value that does not parse throws.
            object parsed = f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value, true) : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture);
            f.SetValue(script, parsed);
            Console.WriteLine(script.GetType().Name + "." + field + " = " + parsed);
            // The first script that has the field is set, and the search stops there.
            return;
        }
        Console.WriteLine("no field " + field + " on screen");
    }

    // ================================================= SHOW

    private static bool IsUnder<T>(Transform t) where T : Component
    {
        return NearestAbove<T>(t) != null;
    }

    private static T NearestAbove<T>(Transform t) where T : Component
    {
        T found = null;
        // The search starts at t itself, so a component on t counts as above it.
        for (; t != null && found == null; t = t.parent) found = t.GetComponent<T>();
        return found;
    }

    private static string PathOf(Component c)
    {
        // Only the parent's name is kept: the label of ButtonEasy prints as "ButtonEasy/Text", and
        // deeper ancestors are left out.
        return c.transform.parent == null ? c.name : c.transform.parent.name + "/" + c.name;
    }

    private static string At(Vector3 p)
    {
        return "(" + Math.Round(p.x) + "," + Math.Round(p.y) + ")";
    }

    /// <summary>What is on screen: texts, buttons and pictures, the grid with its letters, the words on the bar, and where to touch them.</summary>
    public string Show()
    {
        StringBuilder s = new StringBuilder();
        List<Component> live = Engine.LiveComponents();
        s.AppendLine("== " + Engine.activeScene + " at " + Time.realtimeSinceStartup.ToString("0.0", CultureInfo.InvariantCulture) + " s");
        // Texts are grouped by the nearest Button at or above them. The null key holds texts that
        // belong to no button. Disabled and empty texts are left out of every line.
        ILookup<Button, Text> textsByButton = live.OfType<Text>().Where(t => t.enabled && t.text.Length > 0).ToLookup(t => NearestAbove<Button>(t.transform));
        // Texts inside a word on the bar are left out here, because the words line shows them.
        s.AppendLine("texts: " + string.Join(" | ", textsByButton[null].Where(t => !IsUnder<WordfitWordOnPanel>(t.transform)).Select(t => PathOf(t) + " \"" + t.text + "\"").ToArray()));
        // Each button is printed with its own texts as a label, as in "ButtonEasy[Easy]"; a button
        // without text, such as ButtonRubber, prints its bare name. Words on the bar are left out.
        s.AppendLine("buttons: " + string.Join(" ", live.OfType<Button>().Where(b => b.GetComponent<WordfitWordOnPanel>() == null).Select(b => {
            string label = string.Join(" ", textsByButton[b].Select(t => t.text).ToArray());
            return b.name + (label.Length == 0 ? string.Empty : "[" + label + "]");
        }).ToArray()));
        // A picture is listed only if it has a sprite, is not fully transparent, is not inside a
        // word on the bar and is not itself a button.
        s.AppendLine("pictures: " + string.Join(" ", live.OfType<Image>().Where(i => i.sprite != null && i.color.a > 0 && !IsUnder<WordfitWordOnPanel>(i.transform) && i.GetComponent<Button>() == null).Select(i => PathOf(i) + "(" + i.sprite.name + ")").ToArray()));
        WordfitMatchUIScript match = live.OfType<WordfitMatchUIScript>().FirstOrDefault();
        if (match != null) ShowMatch(s, match, live);
        WordfitBoardGenScript generator = live.OfType<WordfitBoardGenScript>().FirstOrDefault();
        if (generator != null) ShowGenerator(s, generator, live);
        return s.ToString();
    }

    private static char SymbolOf(Sprite sprite)
    {
        // The symbol is the last character of the sprite's name: "FLAG_C" gives 'C' and the number
        // sprite "7" gives '7'. No sprite gives '_'.
        return sprite == null ? '_' : sprite.name[sprite.name.Length - 1];
    }

    private static void ShowMatch(StringBuilder s, WordfitMatchUIScript match, List<Component> live)
    {
        // The board's numbers come from the game manager's current match, while the squares come
        // from the match UI.
        WordfitCurrentMatch current = WordfitGameManager.INSTANCE.currentMatch;
        Camera camera = Camera.main;
        s.AppendLine("board " + current.boardNumber + " " + current.boardDiffType + " " + current.boardPlayMode + " " + current.boardLangType + ", " + current.GetNumberOfWordsPlaced() + " of " + current.numWords + " words placed" + (current.finished ? ", finished" : string.Empty));
        s.AppendLine("grid: after each letter * hint, # selected slot, + valid drop, ! wrong letters");
        // Each column's screen x is found through the main camera, so that down, move and up
        // commands can aim at a square.
        s.AppendLine("column x: " + string.Join(" ", Enumerable.Range(0, current.numCols).Select(c => c + "=" + Math.Round(camera.WorldToScreenPoint(new Vector3(current.ConvertGridColToWorldX(c), 0)).x)).ToArray()));
        for (int line = 0; line < current.numLines; line++)
        {
            StringBuilder row = new StringBuilder();
            for (int col = 0; col < current.numCols; col++)
            {
                WordfitWorldSquare square = match.GetGridSquare(line, col);
                // An empty cell takes three spaces, the same width as a filled one (symbol, mark
                // and space), so the columns stay aligned.
                if (square == null) { row.Append("   "); continue; }
                // The letter is found as child 0, which is why the match scene builds it before
                // the highlights.
                GameObject letter = square.transform.GetChild(0).gameObject;
                row.Append(letter.activeSelf ? SymbolOf(letter.GetComponent<SpriteRenderer>().sprite) : '_');
                Color tint = square.GetComponent<SpriteRenderer>().color;
                // The first test that holds picks the single mark: blue below 0.1 gives '+', then
                // green below 0.5 gives '!', then either highlight gives '#', then a hint gives
                // '*'. A tint therefore hides selection and hint.
                char mark = tint.b < 0.1f ? '+' : tint.g < 0.5f ? '!' : square.linkSelectedHighlightMiddle.activeSelf || square.linkSelectedHighlightEnd.activeSelf ? '#' : square.IsHintLetter() ? '*' : ' ';
                row.Append(mark).Append(' ');
            }
            float y = camera.WorldToScreenPoint(new Vector3(0, current.ConvertGridLineToWorldY(line))).y;
            s.AppendLine(("line " + line + " y=" + Math.Round(y)).PadRight(14) + row.ToString().TrimEnd());
        }
        // Words without a parent, and the word sitting under the drag area, are left out.
        s.AppendLine("words on the bar: " + string.Join(" ", live.OfType<WordfitWordOnPanel>().Where(w => w.transform.parent != null && w.transform.parent != match.linkWordDragArea.transform).Select(w => {
            Text text = w.GetComponentInChildren<Text>();
            // A word shows its text when that text is enabled. Otherwise it shows one symbol for
            // each image in its symbol group.
            string shown = text != null && text.enabled ? text.text : new string(w.linkGroupForSymbols.transform.Cast<Transform>().Select(i => SymbolOf(i.GetComponent<Image>().sprite)).ToArray());
            Vector3 p = w.transform.position;
            // A word whose x lies outside 0 to Screen.width is marked "(scroll)", because the bar
            // must be scrolled before it can be touched.
            return shown + At(p) + (p.x < 0 || p.x > Screen.width ? "(scroll)" : string.Empty);
        }).ToArray()));
    }

    private static void ShowGenerator(StringBuilder s, WordfitBoardGenScript generator, List<Component> live)
    {
        // Squares are looked up by name, so each cell is found by the name built for its line and
        // column.
        Dictionary<string, WordfitBoardGenSquare> squares = live.OfType<WordfitBoardGenSquare>().ToDictionary(q => q.name);
        s.AppendLine("generated board " + generator.lastGenLines + "x" + generator.lastGenCols + " (* hint):");
        for (int line = 0; line < generator.lastGenLines; line++)
        {
            StringBuilder row = new StringBuilder();
            for (int col = 0; col < generator.lastGenCols; col++)
            {
                WordfitBoardGenSquare square;
                if (!squares.TryGetValue("Square" + line + "_Col" + col, out square)) { row.Append("   "); continue; }
                // '*' follows a square whose hint mark is active.
                row.Append(SymbolOf(square.linkInnerLetter.sprite)).Append(square.linkHintMark.activeSelf ? "* " : "  ");
            }
            s.AppendLine(row.ToString().TrimEnd());
        }
    }
}
