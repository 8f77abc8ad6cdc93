// The example host: does the host's part and no more. It plays Unity's player (starts the Loading
// scene, runs frames) and the native app (sends its messages, prints what it receives), reading one
// command a line on stdin:
//   app <message> | send <object> <method> [arg] | click <path> | touch <finger> <phase> <x> <y> [ui]
//   mouse <down|hold|up> <x> <y> [ui] | frames <n> | wait <seconds> | net <on|off> | tree [path]
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>Where everything the host prints goes.</summary>
    public Action<string> Output = Console.WriteLine;

    public Host()
    {
        Scenes.Register();
        Engine.Log = (kind, text) => Output(kind + ": " + text);
        Engine.ToApp = message => Output("to app: " + message);
    }

    /// <summary>Starts the player: the Loading scene, then frames until it has loaded "iphone".</summary>
    public void Start()
    {
        Engine.LoadScene("Loading");
        Frames(2);
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame(0.02f);
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public void Run(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        bool input = w[0] == "touch" || w[0] == "mouse";
        bool again = input && (w[0] == "mouse" ? Input.MouseQueued : Input.IsQueued(int.Parse(w[1])));
        if (Input.HasPending && (!input || again) && w[0] != "frames" && w[0] != "wait") Frames(1);
        string rest = line.Trim().Length > w[0].Length ? line.Trim().Substring(w[0].Length + 1) : string.Empty;
        switch (w[0])
        {
            case "app":
                Engine.SendMessage("MessageFromIOS", "AndroidToUnity", rest);
                break;
            case "send":
                if (!Engine.SendMessage(w[1], w[2], w.Length > 3 ? string.Join(" ", w, 3, w.Length - 3) : null))
                    Output("no active object " + w[1] + " with a method " + w[2]);
                break;
            case "click":
                GameObject target = Engine.FindPath(rest);
                Selectable selectable = target?.GetComponent<Selectable>();
                if (selectable == null) Output("nothing to click at " + rest);
                else selectable.Tap();
                break;
            case "touch":
                Input.QueueTouch(int.Parse(w[1]), Enum.Parse<TouchPhase>(w[2], true), F(w[3]), F(w[4]), w.Length > 5 && w[5] == "ui");
                break;
            case "mouse":
                Input.QueueMouse(w[1] != "up", F(w[2]), F(w[3]), w.Length > 4 && w[4] == "ui");
                break;
            case "frames":
                Frames(int.Parse(w[1]));
                break;
            case "wait":
                Frames((int)Math.Round(F(w[1]) / 0.02f));
                break;
            case "net":
                Application.internetReachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "tree":
                foreach (string l in Engine.Tree(rest.Length > 0 ? rest : null)) Output(l);
                break;
            default:
                Output("unknown command: " + w[0]);
                break;
        }
    }

    public static void Main()
    {
        var host = new Host();
        host.Start();
        string line;
        while ((line = Console.ReadLine()) != null) host.Run(line);
        if (Input.HasPending) host.Frames(1);
    }
}
