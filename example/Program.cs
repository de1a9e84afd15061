// The start: builds the road or room scene on the engine stand-in and runs frames on commands
// read from standard input, printing what a player would see.
using System;
using System.Globalization;
using System.Linq;
using EngineStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        int scene = args.Length > 0 && args[0] == "room" ? 1 : 0;
        if (args.Length == 0 || (args[0] != "road" && args[0] != "room"))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- road|room [seed]");
            return 2;
        }
        UnityEngine.Random.InitState(args.Length > 1 ? int.Parse(args[1]) : 1);
        Scenes.Register();
        Host.LoadScene(scene);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { Commands.Run(line); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidOperationException)
            {
                Console.WriteLine("? " + line.Trim());
            }
        }
        return 0;
    }
}

public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene(0, RoadScene.Build);
        Host.RegisterScene(1, RoomScene.Build);
    }
}

/// <summary>One command a line; # starts a comment.</summary>
public static class Commands
{
    public static void Run(string line)
    {
        string[] w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        float F(int i, float otherwise = 0f) => w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : otherwise;
        switch (w[0])
        {
            case "wait": Host.Run(F(1)); break;
            case "press": case "rpress": Mouse(w[0] == "press" ? 0 : 1, true, F(1), F(2)); break;
            case "release": case "rrelease": Mouse(w[0] == "release" ? 0 : 1, false, Host.MousePosition.x, Host.MousePosition.y); break;
            case "move": case "rmove":
                Vector2 from = Host.MousePosition, to = new Vector2(F(1), F(2));
                int frames = (int)F(3, 10f);
                for (int i = 1; i <= frames; i++)
                {
                    Host.MousePosition = from + (to - from) * ((float)i / frames);
                    Host.Frame();
                }
                break;
            case "scroll":
                Host.ScrollDelta = F(1);
                Host.Frame();
                break;
            case "touch": Touches(0f, F(1), F(2), (int)F(3, 10f), 1); break;
            case "touch2": Touches(F(1), F(2), F(3), (int)F(4, 10f), 2); break;
            case "click": Click(w[1], (int)F(2, 1f)); break;
            case "show": Show(w.Length > 1 ? w[1] : ""); break;
            case "edit": Host.LeavePlayMode(); break;
            case "play": Host.EnterPlayMode(); break;
            case "add":
                GameObject prefab = Host.AllObjects.First(go => go.name == w[1] && go.transform.parent?.name == "Prefabs");
                UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                break;
            case "set":
                object value = Host.Inspect(Named(w[1]), w[2], w[3..]);
                Console.WriteLine($"{w[1]} {w[2]} = {(value is UnityEngine.Object asset ? asset.name : value)}");
                break;
            case "menu":
                string item = string.Join(' ', w[2..]);
                if (!Host.RunContextMenu(Named(w[1]), item)) Console.WriteLine("no menu item " + item);
                break;
            case "gizmos": Gizmos(w.Length > 1 ? w[1] : ""); break;
            default: throw new ArgumentException(w[0]);
        }
    }

    /// <summary>A press first brings the pointer there, one frame, as a hand would.</summary>
    private static void Mouse(int button, bool held, float x, float y)
    {
        if (held)
        {
            Host.MousePosition = new Vector2(x, y);
            Host.Frame();
        }
        Host.MouseHeld[button] = held;
        Host.Frame();
    }

    /// <summary>Fingers start about the screen's centre, 200 pixels apart when there are two.</summary>
    private static void Touches(float spread, float dx, float dy, int frames, int fingers)
    {
        Vector2 centre = new Vector2(Host.ScreenWidth / 2f, Host.ScreenHeight / 2f);
        Vector2 step = new Vector2(dx, dy) / frames;
        Vector2 apart = new Vector2(spread / 2f / frames, 0f);
        Vector2[] at = fingers == 1 ? new[] { centre } : new[] { centre - new Vector2(100f, 0f), centre + new Vector2(100f, 0f) };
        for (int frame = 0; frame <= frames + 1; frame++)
        {
            Host.Touches.Clear();
            for (int f = 0; f < fingers; f++)
            {
                Vector2 delta = frame == 0 || frame > frames ? Vector2.zero : step + (f == 0 ? Vector2.zero - apart : apart);
                at[f] += delta;
                TouchPhase phase = frame == 0 ? TouchPhase.Began : frame > frames ? TouchPhase.Ended : TouchPhase.Moved;
                Host.Touches.Add(new Touch { fingerId = f, position = at[f], deltaPosition = delta, phase = phase });
            }
            Host.Frame();
        }
        Host.Touches.Clear();
    }

    private static void Click(string name, int n)
    {
        Button button = Host.AllObjects
            .Where(go => go.activeInHierarchy && go.name == name)
            .Select(go => go.GetComponent<Button>())
            .Where(b => b != null)
            .ElementAtOrDefault(n - 1);
        if (button == null)
        {
            Console.WriteLine($"no active button {name} #{n}");
            return;
        }
        Host.PointerOverUI = true;
        button.onClick.Invoke();
        Host.Frame();
        Host.PointerOverUI = false;
    }

    /// <summary>The first object so named, active or not.</summary>
    private static GameObject Named(string name) => Host.AllObjects.First(go => go.name == name);

    /// <summary>What the scene view draws: the wire cubes, then the last frame's debug lines.</summary>
    private static void Gizmos(string prefix)
    {
        foreach (WireCube cube in Host.DrawGizmos(prefix))
        {
            Console.WriteLine($"wire cube at {cube.Center} size {cube.Size} {cube.Color}");
        }
        foreach (Line line in Host.Lines) Console.WriteLine($"line {line.Start} to {line.End} {line.Color}");
    }

    private static void Show(string prefix)
    {
        foreach (GameObject go in Host.AllObjects.Where(go => go.activeInHierarchy && go.name.StartsWith(prefix)).ToArray())
        {
            string line = $"{go.name} pos {go.transform.position} rot {go.transform.eulerAngles}";
            TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
            if (text != null) line += $" | text \"{text.text}\"";
            Image image = go.GetComponent<Image>();
            if (image != null) line += $" | image {(image.sprite != null ? image.sprite.name : "none")}";
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer != null) line += " | " + renderer;
            Console.WriteLine(line);
        }
    }
}
