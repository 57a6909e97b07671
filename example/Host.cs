// Plays the engine's host: registers the two scenes under their indexes, loads scene 0, runs
// frames at a fixed step (paced to the clock when asked) and carries out a player's commands.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Each Frame advances the engine by this many seconds, and Frames turns a duration into a
    /// count of these steps: 1.5 seconds becomes round(1.5 / 0.02) = 75 frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// When true, Frame sleeps until the frame's slot on the stopwatch comes up; when false, frames
    /// run back to back as fast as the engine steps.
    /// </summary>
    private readonly bool paced;
    private readonly Stopwatch watch = Stopwatch.StartNew();
    /// <summary>
    /// Stopwatch second at which the next paced frame may start; it moves forward by FrameTime
    /// after each paced frame.
    /// </summary>
    private double due;

    public Host(bool paced)
    {
        this.paced = paced;
        // The engine is restarted and both scene builders are registered before LoadScene(0) asks
        // for index 0; the Frame that follows steps the new scene once before any command runs.
        Engine.Restart();
        Engine.RegisterScene(0, MainMenu.Build);
        Engine.RegisterScene(1, Pharmacy.Build);
        SceneManager.LoadScene(0);
        Frame();
    }

    public void Frame()
    {
        if (paced)
        {
            double now = watch.Elapsed.TotalSeconds;
            // If the host has fallen behind, for instance while waiting for input, the schedule
            // restarts at now instead of racing to catch up, and the sleep is never negative,
            // which Thread.Sleep would reject. With due 1.00 and now 0.99 it sleeps 0.01 s and due
            // becomes 1.02; with now 1.30 it does not sleep and due becomes 1.32.
            due = Math.Max(due, now);
            Thread.Sleep(TimeSpan.FromSeconds(due - now));
            due += FrameTime;
        }
        Engine.Step(FrameTime);
    }

    public void Frames(float seconds)
    {
        // At least one frame always runs: 0.005 seconds rounds to 0 frames and is raised to 1. The
        // loop also stops early once Engine.quitRequested is set.
        for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0 && !Engine.quitRequested; i--)
        {
            Frame();
        }
    }

    /// <summary>Carries out one command; false once the program should stop.</summary>
    public bool Execute(string line)
    {
        // Only the first space splits the line, so rest keeps every later space; an empty line
        // gives the single word "", which the empty case ignores.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        // "type" and "hold" split rest at its first space, so the object name can't contain a
        // space. "set" splits at its last space, so the name may contain spaces but the value
        // can't.
        int space = rest.IndexOf(' ');
        int last = rest.LastIndexOf(' ');
        switch (words[0])
        {
            case "click":
                Click(rest, PointerEventData.InputButton.Left);
                break;
            case "rightclick":
                Click(rest, PointerEventData.InputButton.Right);
                break;
            case "type":
                // "type LoginEmail a b" sets the field to "a b"; with no text after the name, the
                // field is cleared to "".
                With<TMP_InputField>(space < 0 ? rest : rest.Substring(0, space), input => input.text = space < 0 ? "" : rest.Substring(space + 1));
                break;
            case "set":
                string value = rest.Substring(last + 1);
                // "set MusicSlider 0.5" gives value "0.5" and name "MusicSlider". With no space,
                // last is -1, so value is the whole of rest and the name is "". The object is
                // looked up now, so a missing object is reported when the command is read.
                GameObject target = Find(rest.Substring(0, Math.Max(last, 0)));
                Engine.Run(() =>
                {
                    Slider slider = target?.GetComponent<Slider>();
                    TMP_Dropdown dropdown = target?.GetComponent<TMP_Dropdown>();
                    if (slider != null)
                    {
                        // A slider is checked first and reads its value in invariant culture; a
                        // dropdown takes an integer index. If the object has neither, nothing
                        // changes.
                        slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                    }
                    else if (dropdown != null)
                    {
                        dropdown.value = int.Parse(value);
                    }
                });
                break;
            case "press":
                // Zero seconds still holds the keys for one frame, because Frames never runs
                // fewer.
                Hold(rest, 0f);
                break;
            case "hold":
                // "hold W+A 1.5" holds W and A for 1.5 seconds, which is 75 frames.
                Hold(rest.Substring(0, Math.Max(space, 0)), float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture));
                break;
            case "wait":
                Frames(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "show":
                Console.WriteLine("Scene " + Engine.loadedScene);
                // Only active roots are listed, and Show descends only into active children, so
                // the output is every object active in the hierarchy.
                foreach (GameObject root in Engine.sceneObjects.Where(g => g.transform.parent == null && g.activeSelf))
                {
                    Show(root, 1);
                }
                break;
            case "quit":
                return false;
            case "":
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
        // A command whose effects set Engine.quitRequested also ends the program.
        return !Engine.quitRequested;
    }

    /// <summary>What the EventSystem does for a click: a toggle flips, a button fires, and each
    /// pointer click handler on the object is told which button it was.</summary>
    private static void Click(string name, PointerEventData.InputButton button)
    {
        // The lookup happens before Engine.Run, so a missing name is reported at once. When target
        // is null, each null-conditional call does nothing and the handler loop runs over an empty
        // array.
        GameObject target = Find(name);
        Engine.Run(() =>
        {
            Toggle toggle = target?.GetComponent<Toggle>();
            // Only a left click flips a toggle or fires a button. A right click reaches only the
            // pointer click handlers, each of which gets a fresh event carrying just the button.
            if (toggle != null && button == PointerEventData.InputButton.Left)
            {
                toggle.isOn = !toggle.isOn;
            }
            if (button == PointerEventData.InputButton.Left)
            {
                target?.GetComponent<Button>()?.onClick.Invoke();
            }
            foreach (IPointerClickHandler handler in target?.GetComponents<IPointerClickHandler>() ?? new IPointerClickHandler[0])
            {
                handler.OnPointerClick(new PointerEventData { button = button });
            }
        });
    }

    /// <summary>Holds the keys (such as W+A) for that many seconds, at least one frame.</summary>
    private void Hold(string keys, float seconds)
    {
        // Key names are parsed without regard to case, so "w+a" gives W and A. An unknown name
        // throws here, before any key is set down.
        KeyCode[] codes = keys.Split('+').Select(key => Enum.Parse<KeyCode>(key, true)).ToArray();
        Array.ForEach(codes, key => Engine.SetKey(key, true));
        Frames(seconds);
        Array.ForEach(codes, key => Engine.SetKey(key, false));
    }

    private static void With<T>(string name, Action<T> action) where T : Component
    {
        // A missing object is reported by Find, but an object without a T component is skipped
        // without a message.
        T component = Find(name)?.GetComponent<T>();
        if (component != null)
        {
            Engine.Run(() => action(component));
        }
    }

    private static GameObject Find(string name)
    {
        // GameObject.Find returns only active objects, so anything under an inactive parent
        // reports as missing.
        GameObject found = GameObject.Find(name);
        if (found == null)
        {
            Console.WriteLine("No active object named '" + name + "'");
        }
        return found;
    }

    private static void Show(GameObject gameObject, int depth)
    {
        // Indentation is two spaces per level; roots start at depth 1.
        StringBuilder line = new StringBuilder(new string(' ', depth * 2) + gameObject.name);
        foreach (Component component in gameObject.GetComponents<Component>())
        {
            // Each component adds at most one part, from the first case it matches. A disabled
            // text adds nothing, and an outline is shown only on objects without an Image.
            switch (component)
            {
                case TMP_Text text when text.enabled:
                    line.Append(" text=\"" + text.text + "\"" + Tint(text.color));
                    break;
                case TMP_InputField input:
                    line.Append(" input=\"" + input.text + "\"");
                    break;
                case Toggle toggle:
                    line.Append(" toggle=" + (toggle.isOn ? "on" : "off"));
                    break;
                case Slider slider:
                    line.Append(" slider=" + slider.value.ToString(CultureInfo.InvariantCulture));
                    break;
                case TMP_Dropdown dropdown:
                    line.Append(" dropdown=" + dropdown.value);
                    break;
                case Image image:
                    // The fill is printed only below 1, with two decimals, so 0.5 prints "
                    // fill=0.50".
                    line.Append((image.sprite == null ? "" : " sprite=" + image.sprite.name) + (image.fillAmount < 1f ? " fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + Tint(image.color));
                    break;
                case Outline outline when outline.enabled && gameObject.GetComponent<Image>() == null:
                    line.Append(" outlined");
                    break;
                case Collider collider:
                    line.Append(" at " + collider.transform.position);
                    break;
            }
        }
        Console.WriteLine(line);
        foreach (Transform child in gameObject.transform)
        {
            if (child.gameObject.activeSelf)
            {
                Show(child.gameObject, depth + 1);
            }
        }
    }

    private static string Tint(Color color)
    {
        string[] names = { "red", "green", "yellow", "black" };
        Color[] colors = { Color.red, Color.green, Color.yellow, Color.black };
        int index = Array.IndexOf(colors, color);
        // Only an exact match names one of the four colors; white prints nothing, and any other
        // color prints its ToString form.
        return color.Equals(Color.white) ? "" : " color=" + (index < 0 ? color.ToString() : names[index]);
    }
}
