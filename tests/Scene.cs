// Test helpers: each test starts a scene as example/ does and feeds it the example's commands.
using System.Linq;
using EngineStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    public static void Start(int buildIndex)
    {
        UnityEngine.Random.InitState(1);
        Scenes.Register();
        Host.LoadScene(buildIndex);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Commands.Run(command);
    }

    public static GameObject Find(string name) => Host.AllObjects.FirstOrDefault(go => go.activeInHierarchy && go.name == name);

    public static T Get<T>(string name) => Find(name).GetComponent<T>();
}
