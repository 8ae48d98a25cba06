/*
 * Drives the game from text commands. The constructor reads Name=Value settings, registers the
 * scene and prefab factories and loads the splash scene with one zero-length frame. After that, Do
 * parses one command per call and turns it into simulated input, a reflective method call, frame
 * steps or a text dump of the live objects. Commands that advance time step Engine.Frame in fixed
 * sixtieth-of-a-second frames. Find resolves the object names that most commands take, and Screen
 * with Print renders the object tree, boards and map buttons as indented text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity player's part: builds the scenes and prefabs the game loads, runs its frames and
/// takes typed commands (see README).
/// </summary>
public partial class Host
{
    public const float FrameTime = 1 / 60f;
    /// <summary>
    /// Filled once by the constructor and read by Configure when scenes are built; a later argument
    /// with the same name replaces an earlier one.
    /// </summary>
    private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

    /// <summary>Settings are inspector values such as CheatMode=true; the first scene loads at once.</summary>
    public Host(params string[] args)
    {
        foreach (var arg in args)
        {
            // Splits at the first '=' only, so a value may itself contain '='; a bare name such as
            // CheatMode is stored as "true".
            var pair = arg.Split('=', 2);
            settings[pair[0]] = pair.Length > 1 ? pair[1] : "true";
        }
        // The factories must be registered before the first load; Frame(0) then lets the splash
        // scene start without advancing time.
        RegisterScenes();
        SceneManager.LoadScene("splash");
        Engine.Frame(0);
    }

    public string Do(string line)
    {
        // Runs of spaces collapse, so words are never empty; a blank line gets an empty reply and
        // runs no frame.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                    // Runs whole frames until the elapsed time is within half a frame of the
                    // request, so float rounding cannot add an extra one: wait 0.5 runs 30 frames,
                    // wait 0 runs none, and a quit during the wait stops the loop early.
                    for (float t = 0; t < seconds - FrameTime / 2 && !Engine.Quit; t += FrameTime) Engine.Frame(FrameTime);
                    return "waited " + words[1] + "s";
                case "press":
                    // Key names are matched case-insensitively against KeyCode and pressed
                    // together before one frame, so press leftcontrol z is a chord; an unknown
                    // name throws ArgumentException, which comes back as an error reply.
                    Input.Press(words.Skip(1).Select(k => Enum.Parse<KeyCode>(k, true)).ToArray());
                    Engine.Frame(FrameTime);
                    return "pressed " + string.Join("+", words.Skip(1));
                case "click":
                    Input.Click();
                    Engine.Frame(FrameTime);
                    return "clicked";
                case "call":
                    // Everything after the method name is rejoined with single spaces as one
                    // argument; with no fourth word the method must take no parameters. No frame
                    // runs afterwards.
                    return Call(Find(words[1]), words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                case "type":
                    // Sets the field's text directly and runs no frame, so any reaction waits for
                    // a later command that does run one.
                    Find(words[1]).GetComponent<TMP_InputField>().text = string.Join(" ", words.Skip(2));
                    return "typed into " + words[1];
                case "load":
                    SceneManager.LoadScene(words[1]);
                    Engine.Frame(FrameTime);
                    return "loaded " + words[1];
                case "point":
                    // Pointer enter and exit reach only components on the named object itself, not
                    // its children, and run no frame.
                    Pointer<IPointerEnterHandler>(Find(words[1]), h => h.OnPointerEnter(new PointerEventData()));
                    return "pointing at " + words[1];
                case "leave":
                    Pointer<IPointerExitHandler>(Find(words[1]), h => h.OnPointerExit(new PointerEventData()));
                    return "left " + words[1];
                case "drag":
                    Drag(Find(words[1]), Find(words[2]));
                    return "dragged " + words[1] + " to " + words[2];
                case "focus":
                    // Only the exact word on sends true; any other word sends false.
                    Engine.SendToAll("OnApplicationFocus", words[1] == "on");
                    return "focus " + words[1];
                case "screen":
                    return Screen(words.Length > 1 ? Find(words[1]) : null);
                case "quit":
                    Application.Quit();
                    Engine.Frame(FrameTime);
                    return "quit";
                default:
                    return "unknown command: " + words[0];
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
        {
            // Only these four exception kinds become replies: a missing word gives
            // IndexOutOfRangeException, a bad number FormatException, and an unknown key or object
            // ArgumentException. Anything else propagates to the caller.
            return "error: " + e.Message;
        }
    }

    /// <summary>The first active object of that name, or the end of its path, such as Content/MapLevel3.</summary>
    public static GameObject Find(string name)
    {
        var parts = name.Split('/');
        // Walks the roots whose own active flag is set and every transform under them. It returns
        // the first whose full path ends with the text and whose own name equals the last segment,
        // so MapLevel3 never matches MapLevel13, and Content/MapLevel3 needs a parent named
        // Content.
        var found = Engine.roots.Where(g => g.activeSelf).SelectMany(g => g.GetComponentsInChildren<Transform>())
            .FirstOrDefault(t => Path(t).EndsWith(name) && t.name == parts[parts.Length - 1]);
        // The object's bool conversion decides whether one was found; no match throws, which Do
        // turns into an error reply.
        return found ? found.gameObject : throw new ArgumentException("no active object " + name);
    }

    /// <summary>
    /// Joins names from the root down, e.g. Map/MapCamera/ScrollView/Content.
    /// </summary>
    private static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>Calls a public method as a button would; refused while the game blocks UI input.</summary>
    private static string Call(GameObject target, string method, string arg)
    {
        // While UIDisableInput.Enabled is false, nothing is invoked and the reply says so.
        if (!UIDisableInput.Enabled) return "refused: input is blocked";
        foreach (var c in target.GetComponents())
        {
            // For each component, takes the first public instance method with that name and with
            // one parameter if an argument was given, none if not; the first component that has
            // such a method is the one called.
            var m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            // The single text argument is converted to the parameter's type, so call X SetVolume
            // 0.5 passes a float when the parameter is one.
            object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
            // An exception inside the method is unwrapped and logged through the engine, and the
            // reply still says called, so a failing handler does not end the command loop.
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
            return "called " + target.name + "." + method;
        }
        return "error: " + target.name + " has no method " + method;
    }

    /// <summary>
    /// Enums parse by member name; other types use the invariant culture, so 2.5 reads as two and a
    /// half in any locale. Configure converts setting values through this too.
    /// </summary>
    private static object Convert(string value, Type type) =>
        type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

    private static void Pointer<T>(GameObject target, Action<T> send)
    {
        foreach (var h in target.GetComponents().OfType<T>()) send(h);
    }

    private static void Drag(GameObject from, GameObject to)
    {
        // One event object is shared by begin, drag and end. Its position is the target's, and its
        // delta is the offset from the source to the target; a single frame runs after all three.
        var data = new PointerEventData { pointerEnter = to, position = to.transform.position, delta = to.transform.position - from.transform.position };
        Pointer<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
        Pointer<IDragHandler>(from, h => h.OnDrag(data));
        Pointer<IEndDragHandler>(from, h => h.OnEndDrag(data));
        Engine.Frame(FrameTime);
    }

    /// <summary>A cell of the board: a colour 1 to 5 (c chained, i iced), or the first letters of the piece; * if the selected power-up would hit it.</summary>
    private static string Cell(Token t) => t == null ? "." : (t.Info.TipoToken != TipoToken.Token ? t.Info.TipoToken.ToString().Substring(0, 2)
        : t.TokenID + (t.PresoPattern == TabObstacle.Chain ? "c" : t.PresoPattern == TabObstacle.Ice ? "i" : ""))
        + (LevelPowerUpBar.instance != null && LevelPowerUpBar.instance.TokensAfetados.Contains(t) ? "*" : "");

    /// <summary>The active objects, indented, with their texts and states.</summary>
    public static string Screen(GameObject top = null)
    {
        // With no object, the reply starts with the names of the open modal dialogs and then dumps
        // every root; with one object, only that subtree is printed and the dialog line is left
        // out.
        var sb = new StringBuilder(top == null ? "Dialogs: " + string.Join(", ", Dialogs.Modals.Select(d => d.name)) + "\n" : "");
        foreach (var root in top != null ? new[] { top } : Engine.roots.ToArray()) Print(root, 0, sb);
        // TrimEnd drops the final newline that Print leaves after each object.
        return sb.ToString().TrimEnd();
    }

    private static void Print(GameObject go, int depth, StringBuilder sb)
    {
        // An inactive object hides its whole subtree.
        if (!go.activeSelf) return;
        sb.Append(' ', depth * 2).Append(go.name);
        foreach (var c in go.GetComponents())
        {
            // Each component may add one tag, in component order; components of other types add
            // nothing.
            switch (c)
            {
                case TextMeshProUGUI t when t.text != "": sb.Append(" \"").Append(t.text.Replace("\n", " / ")).Append('"'); break;
                case TMP_InputField f: sb.Append(" [input \"").Append(f.text).Append("\"]"); break;
                case Selectable s when !s.interactable: sb.Append(" (disabled)"); break;
                case Image i when i.sprite != null: sb.Append(" <").Append(i.sprite.name).Append('>'); break;
                case CanvasGroup g when g.alpha <= 0.01f: sb.Append(" (transparent)"); break;
                case MapLevel m:
                    // Prints the level sprite's name and one asterisk per active star, e.g. two
                    // stars give **, then returns, so the button's children and any later
                    // components are not listed.
                    sb.Append(' ').Append(m.LevelSprite.sprite?.name).Append(' ').Append('*', new[] { m.Star1, m.Star2, m.Star3 }.Count(s => s.activeSelf)).AppendLine();
                    return;
                case Board b:
                    sb.AppendLine();
                    // Rows print from the highest linha down, so row 0 appears last at the bottom.
                    // Each row is indented one level deeper than the board, and the board's
                    // children are skipped.
                    for (int linha = b.Tabs.GetLength(0) - 1; linha >= 0; linha--)
                        sb.Append(' ', depth * 2 + 2).AppendLine(string.Join(" ", Enumerable.Range(0, b.Tabs.GetLength(1)).Select(c => Cell(b.Tabs[linha, c].Token))));
                    return;
                case Token t: sb.Append(" [").Append(t.Info.TipoToken == TipoToken.Token ? "token " + t.TokenID : t.Info.TipoToken.ToString()).Append(t.PresoPattern == TabObstacle.None ? "" : " " + t.PresoPattern).Append(']'); break;
            }
        }
        sb.AppendLine();
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, sb);
    }
}

internal static class GameObjectExtensions
{
    /// <summary>
    /// Components on this object only, inactive ones included, found by filtering the whole subtree
    /// by owner; Call, Pointer and Print rely on it to ignore children.
    /// </summary>
    internal static Component[] GetComponents(this GameObject go) => go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go).ToArray();
}
