/*
 * Reads commands from standard input until it ends and turns each one into calls on the scene, the
 * input, the network queues or the frame loop. Main hands every line to execute, which splits it
 * on spaces and dispatches on the first word. Any exception, such as a missing word, an unknown
 * object name or an unparsable number, is printed, and reading goes on with the next line. The
 * show command prints every object FindObjectsOfType returns, with its transform, each component's
 * inspector-visible members and the saved PlayerPrefs, all through one shared formatter.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The host's part, as Unity plays it: typed commands load the scenes, give the player's input and run the frames.
public static class commands
{
    public static void Main()
    {
        Console.WriteLine("Mobies: type commands, one a line (README.md lists them).");
        string line;
        // ReadLine returns null only at end of input, which ends the loop.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("cannot run '" + line + "': " + e.Message);
            }
        }
    }

    public static void execute(string line)
    {
        // RemoveEmptyEntries lets repeated spaces separate words; a blank line gives no words, so
        // FirstOrDefault yields null and the default case reports it.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "match":
                // Unlike online, a local match leaves behind no choosenMobieP2 key from an earlier
                // online command.
                PlayerPrefs.DeleteKey("choosenMobieP2");
                scenes.loadMatch(words[1], words[2]);
                break;
            case "online":
                PlayerPrefs.SetString("choosenMobie", words[1]);
                PlayerPrefs.SetString("choosenMobieP2", words[2]);
                // Any fourth word other than master makes this client the receiving side. A
                // missing fourth word throws here, after both keys are already set.
                PhotonNetwork.isMasterClient = words[3] == "master";
                scenes.loadMatch(words[1], words[2]);
                break;
            case "join":
                PhotonNetwork.Instantiate("player2", Vector3.up * 5, Quaternion.identity, 0);
                break;
            case "recv":
                // Queues one Vector2 as a single received value; each ReceiveNext call takes one
                // entry, in arrival order.
                PhotonNetwork.received.Enqueue(new Vector2(number(words[1]), number(words[2])));
                break;
            case "menu":
                scenes.loadStartMenu();
                break;
            case "click":
                // Find returns null for an unknown name, so the call throws and Main reports it.
                GameObject.Find(words[1]).SendMessage("OnMouseDown");
                break;
            case "press":
            case "release":
                // press and release share one case: the first word decides whether the button is
                // held or let go.
                Input.setButton(words[1], words[0] == "press");
                break;
            case "move":
                Input.setAxis("Horizontal", number(words[1]));
                break;
            case "goal":
                var match = GameObject.Find("Game").GetComponent<game>();
                // Only the word 1 scores for player one; any other second word scores for player
                // two.
                if (words[1] == "1")
                {
                    match.scoreP1();
                }
                else
                {
                    match.scoreP2();
                }
                break;
            case "ball":
                GameObject.Find("ball").transform.localPosition = new Vector3(number(words[1]), number(words[2]), 0);
                break;
            case "wait":
                // Turns seconds into whole frames at 60 per second, each run with a fixed 1/60 s
                // delta: wait 0.5 runs 30 frames, wait 0.01 rounds 0.6 up to 1 frame, and zero or
                // a negative number runs none.
                for (int frames = (int)Math.Round(number(words[1]) * 60); frames > 0; frames--)
                {
                    engine.runFrame(1f / 60);
                }
                break;
            case "show":
                show();
                break;
            default:
                Console.WriteLine("not a command: " + line);
                break;
        }
    }

    private static float number(string word)
    {
        // The invariant culture parses 0.5 the same under every machine locale; bad text throws
        // FormatException, which Main catches.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static void show()
    {
        foreach (var gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            var transform = gameObject.transform;
            Console.Write(gameObject.name + " parent=" + format(transform.parent) + " at=" + transform.localPosition + " scale=" + transform.localScale);
            foreach (var component in gameObject.GetComponents<Component>())
            {
                Console.Write(" | " + component.GetType().Name + inspector(component));
            }
            Console.WriteLine();
        }
        Console.WriteLine("PlayerPrefs:" + string.Concat(PlayerPrefs.saved.Select(p => " " + p.Key + "=" + p.Value)));
        // Only the master prints what it sent, because only the master side writes the stream each
        // frame.
        if (PhotonNetwork.isMasterClient)
        {
            Console.WriteLine("sent:" + string.Concat(PhotonNetwork.sent.Select(v => " " + format(v))));
        }
    }

    // the fields and properties that Unity's inspector shows
    private static string inspector(Component component)
    {
        var shown = "";
        // Walks up from the component's own type and stops before Component or MonoBehaviour, so
        // their members are never printed. DeclaredOnly keeps each level from repeating what it
        // inherits.
        for (var type = component.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Public fields are listed, and so are private ones marked SerializeField.
            foreach (var field in type.GetFields(flags).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
            {
                shown += " " + field.Name + "=" + format(field.GetValue(component));
            }
            // Removing NonPublic from the flags keeps only public properties.
            foreach (var property in type.GetProperties(flags & ~BindingFlags.NonPublic))
            {
                shown += " " + property.Name + "=" + format(property.GetValue(component));
            }
        }
        return shown;
    }

    private static string format(object value)
    {
        // Order matters: string is matched before IEnumerable, because a string is enumerable and
        // would otherwise print as a list of characters.
        switch (value)
        {
            case null:
                return "None";
            case string text:
                return "\"" + text + "\"";
            case float number:
                // Up to three decimals with trailing zeros dropped: 2.5f prints 2.5, 1.23456f
                // prints 1.235, and 30f prints 30.
                return number.ToString("0.###", CultureInfo.InvariantCulture);
            case UnityEngine.Object unityObject:
                return unityObject.name;
            case IEnumerable list:
                // Each element goes through format again, so a list holding a text and a null
                // prints as ["a", None].
                return "[" + string.Join(", ", list.Cast<object>().Select(format)) + "]";
            default:
                return value.ToString();
        }
    }
}
