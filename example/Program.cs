/*
 * Main takes the data folder from the first argument, or uses the one beside this source, then
 * builds the scene with Scene.Start and hands the console to Run. Run reads one command per line,
 * and Do dispatches on its first word. The commands call GUI methods by reflection on Scene.gui,
 * click buttons, set texts and drop-down values, hold keys, advance simulated time and print the
 * object tree. Each command returns the text to write, and an exception ends only that command,
 * which is printed as an error line.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// Does the Unity player's part: loads the scene, runs its frames and hands on a player's clicks, keys and typing.
public static class Program
{
    public static void Main(string[] args)
    {
        // A given path is made absolute against the working directory, and the folder is created
        // when it is missing, so a fresh path works on the first run.
        string data = args.Length > 0 ? Path.GetFullPath(args[0]) : DataFolder();
        Directory.CreateDirectory(data);
        Scene.Start(data);
        Run(Console.In, Console.Out);
    }

    // the data folder beside the example
    public static string DataFolder() => Path.Combine(Here(), "data");

    /// <summary>
    /// CallerFilePath fills in the path of this source file at compile time, so the folder is found
    /// next to where it was built and does not depend on the working directory.
    /// </summary>
    static string Here([CallerFilePath] string here = "") => Path.GetDirectoryName(here);

    // One command a line, until the input ends or the game quits.
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        // isQuitting is checked before reading, so a command that quits the game ends the loop
        // without waiting for another line.
        while (!Application.isQuitting && (line = input.ReadLine()) != null)
        {
            try
            {
                // Splitting into at most three parts keeps everything after the second word
                // together, so "set fieldDesc a long text" passes "a long text" as one argument.
                output.Write(Do(line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries)));
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps a script's exception in TargetInvocationException, so it
                // is unwrapped to show the script's own message, and the loop goes on with the
                // next line.
                output.WriteLine("error: " + ((e as TargetInvocationException)?.InnerException ?? e).Message);
            }
        }
    }

    static string Do(string[] words)
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "":
                return "";
            case "click":
                MethodInfo method = typeof(GUIScript).GetMethod(words[1]);
                // Every parameter takes the same third word: int parameters parse it as a number,
                // and all others get the scene object of that name. A method with no parameters
                // gets an empty array and never reads words[2].
                object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(int) ? int.Parse(words[2]) : (object)Named(words[2])).ToArray();
                method.Invoke(Scene.gui, args);
                return "";
            case "add":
                // Child N of chooseFieldGUI is taken, and its first child must carry the Button,
                // as the image of an add item built in Scene.Item does. An index past the last
                // child throws.
                Scene.gui.chooseFieldGUI.transform.GetChild(int.Parse(words[1])).GetChild(0).GetComponent<Button>().onClick.Invoke();
                return "";
            case "set":
                // The stub's Find matches only objects that are active in the whole hierarchy, so
                // objects under a hidden panel cannot be set. When no text is given, the empty
                // string is set.
                Set(GameObject.Find(words[1]) ?? throw new ArgumentException("no active object " + words[1]), words.Length > 2 ? words[2] : "");
                return "";
            case "key":
                // Each letter is upper-cased and parsed as a KeyCode, so a letter outside that
                // enum throws before any frame runs. The keys stay held for every frame and are
                // released afterwards.
                foreach (char key in words[1].ToUpperInvariant())
                {
                    Input.held.Add(Enum.Parse<KeyCode>(key.ToString()));
                }
                // The stub runs round(seconds / 0.02) frames, so "key W 0.5" holds W for 25
                // frames.
                PlayerLoop.Run(float.Parse(words[2]));
                Input.held.Clear();
                return "";
            case "wait":
                PlayerLoop.Run(float.Parse(words[1]));
                return "";
            case "show":
                StringBuilder s = new StringBuilder();
                // With a name, the tree starts at that object and also lists inactive children.
                // Without one, it lists every active root object and only their active
                // descendants.
                foreach (GameObject o in words.Length > 1 ? new[] { Named(words[1]) } : PlayerLoop.scene.Where(o => o.transform.parent == null && o.activeSelf).ToArray())
                {
                    Show(s, o, "", words.Length > 1);
                }
                return s.ToString();
            default:
                return "commands: click METHOD [INT|NAME], add N, set NAME TEXT, key KEYS SECONDS, wait SECONDS, show [NAME]\n";
        }
    }

    static GameObject Named(string name)
    {
        // Unlike GameObject.Find, this search also matches inactive objects, and it takes the
        // first one with the name, in the order the objects were created.
        return PlayerLoop.scene.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object " + name);
    }

    static void Set(GameObject o, string text)
    {
        // The kind of object is decided by its first component, which in the stub is the first one
        // added, since the Transform is not in the list. An object with no components throws here.
        switch (o.GetComponents<Component>()[0])
        {
            case InputField input:
                input.text = text;
                break;
            case Dropdown drop:
                // The number is parsed but not checked against the option count.
                drop.value = int.Parse(text);
                break;
            default:
                o.GetComponent<Text>().text = text;
                break;
        }
    }

    // an object and its children (all, or the active ones), with what each shows
    static void Show(StringBuilder s, GameObject o, string indent, bool all)
    {
        Transform t = o.transform;
        s.Append(indent).Append(o.name).Append(o.activeSelf ? "" : " (inactive)");
        // Position is printed only when it is off the origin, and direction only when forward
        // differs from +z by more than 0.001, so an untouched object prints its name alone.
        s.Append(Vector3.Distance(t.position, new Vector3(0f, 0f, 0f)) > 0f ? " at " + t.position : "");
        s.Append(Vector3.Distance(t.forward, new Vector3(0f, 0f, 1f)) > 0.001f ? " facing " + t.forward : "");
        foreach (Component c in o.GetComponents<Component>())
        {
            // Each component adds its own part, and components not listed add nothing. An Image
            // without a sprite, or a Renderer whose texture is not a Texture2D, also adds nothing.
            s.Append(c switch
            {
                Text x => $" \"{x.text}\"" + (x.color.a < 1f ? $" alpha {x.color.a:F2}" : ""),
                InputField x => $" input \"{x.text}\"",
                Dropdown x => $" value {x.value} of [{string.Join(", ", x.options.Select(d => d.text))}]",
                Image { sprite: not null } x => $" picture {x.sprite.texture.width}x{x.sprite.texture.height}",
                Renderer { material.mainTexture: Texture2D x } => $" picture {x.width}x{x.height}",
                Camera x => x.enabled ? " camera on" : " camera off",
                VideoPlayer x => $" video {x.clip?.name ?? "none"} " + (x.isPlaying ? "playing" : "stopped"),
                Rigidbody x => $" velocity {x.velocity} spin {x.angularVelocity}",
                _ => ""
            });
        }
        s.AppendLine();
        foreach (Transform child in t)
        {
            // Unless all is set, an inactive child is skipped together with its whole subtree.
            if (all || child.gameObject.activeSelf)
            {
                Show(s, child.gameObject, indent + "  ", all);
            }
        }
    }
}
