// Test helpers: each test starts a scene as example/ does and feeds it the example's commands.
using System.Linq;
using EngineStandIn;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    public static void Start(int buildIndex)
    {
        Host.MousePosition = Vector2.zero;
        Host.MouseHeld[0] = Host.MouseHeld[1] = false;
        Host.Touches.Clear();
        UnityEngine.Random.InitState(1);
        Scenes.Register();
        Host.IsPlaying = true;
        Host.LoadScene(buildIndex);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Commands.Run(command);
    }

    public static System.Collections.Generic.IReadOnlyList<GameObject> All => Host.AllObjects;

    /// <summary>Runs half-second waits until the condition holds, at most for the given time.</summary>
    public static void WaitUntil(System.Func<bool> condition, float seconds)
    {
        for (float waited = 0f; !condition(); waited += 0.5f)
        {
            Assert.True(waited < seconds, "timed out");
            Do("wait 0.5");
        }
    }

    /// <summary>A live object by name, active or not.</summary>
    public static GameObject Find(string name) => Host.AllObjects.FirstOrDefault(go => go.name == name);

    public static GameObject[] Active(string name) => Host.AllObjects.Where(go => go.activeInHierarchy && go.name == name).ToArray();

    public static T Get<T>(string name) => Find(name).GetComponent<T>();

    public static string Text(string name) => Get<TextMeshProUGUI>(name).text;

    /// <summary>What the action prints.</summary>
    public static string Output(System.Action action)
    {
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try { action(); }
        finally { System.Console.SetOut(console); }
        return log.ToString();
    }
}
