// The road scene (build index 0), as its scene file would hold it: objects, scripts with their
// inspector values and references, prefabs under an inactive holder, assets and the UI.
using System.Collections.Generic;
using Boxes;
using Obstacle;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

public static class RoadScene
{
    public const int TrafficLayer = 8;

    public static void Build()
    {
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        GameObject truck = Make("Truck", null, new Vector3(0f, 0.5f, 0f));
        truck.tag = "Player";
        truck.AddComponent<Rigidbody>();
        truck.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
        PlayerCarController player = truck.AddComponent<PlayerCarController>();
        TruckBedVisuals bed = truck.AddComponent<TruckBedVisuals>();
        bed.bedStartPoint = Make("BedPoint", truck.transform, new Vector3(-0.5f, 0.6f, -0.5f)).transform;
        bed.visualBoxPrefab = Cube("VisualBox", prefabs, Vector3.zero, Vector3.one);
        bed.visualBoxPrefab.AddComponent<Rigidbody>();

        GameObject camera = Make("Main Camera", null, new Vector3(0f, 6f, -10f));
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraFollow>().target = truck.transform;

        Make("ObjectPool", null, Vector3.zero).AddComponent<SimpleObjectPool>();

        RoadManager road = Make("RoadManager", null, Vector3.zero).AddComponent<RoadManager>();
        road.roadPrefab = Make("Road", prefabs, Vector3.zero);
        road.roadPrefab.AddComponent<MeshRenderer>();
        road.playerTransform = truck.transform;
        road.laneXPositions = new[] { -4.5f, -1.5f, 1.5f, 4.5f };

        TrafficPool traffic = Make("TrafficPool", null, Vector3.zero).AddComponent<TrafficPool>();
        traffic.poolEntries = new List<TrafficPool.PoolEntry>
        {
            new TrafficPool.PoolEntry { prefab = Car("Sedan", prefabs), size = 6 },
            new TrafficPool.PoolEntry { prefab = Car("Bus", prefabs), size = 4 },
        };

        ObstacleSpawner spawner = Make("ObstacleSpawner", null, Vector3.zero).AddComponent<ObstacleSpawner>();
        spawner.staticObstaclePrefabs = new[] { Cube("Barrier", prefabs, new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 1f)) };

        VanController van = Make("Van", null, new Vector3(4.5f, 0.5f, 25f)).AddComponent<VanController>();
        van.availableBoxes = new[]
        {
            Box("ScoreBox", BoxData.BoxEffectType.AddScore, prefabs),
            Box("BadBox", BoxData.BoxEffectType.LoseScore, prefabs),
            Box("FurnitureBox", BoxData.BoxEffectType.SpecialFurniture, prefabs),
        };
        van.trafficLayer = 1 << TrafficLayer;

        GameProgression progression = Make("GameProgression", null, Vector3.zero).AddComponent<GameProgression>();
        progression.player = player;
        progression.spawner = spawner;
        progression.van = van;

        Transform canvas = Ui("Canvas", null, new Vector2(1080f, 1920f));
        canvas.gameObject.AddComponent<Canvas>();
        GameManager game = Make("GameManager", null, Vector3.zero).AddComponent<GameManager>();
        game.timerText = Text("TimerText", canvas);
        game.boxesText = Text("BoxesText", canvas);
        game.endGameScreen = Ui("EndScreen", canvas, new Vector2(900f, 600f)).gameObject;
        game.finalScoreText = Text("FinalScoreText", game.endGameScreen.transform);
        GameObject restart = Ui("RestartButton", game.endGameScreen.transform, new Vector2(300f, 100f)).gameObject;
        restart.AddComponent<Button>().onClick.AddListener(game.RestartGame);

        BonusManager bonuses = Make("BonusManager", null, Vector3.zero).AddComponent<BonusManager>();
        bonuses.bonusIcon = Ui("BonusIcon", canvas, new Vector2(100f, 100f)).gameObject.AddComponent<Image>();
        bonuses.bonusIcon.sprite = new Sprite { name = "x2" };
        bonuses.bonusTimerText = Text("BonusTimerText", canvas);

        BonusSpawner bonusSpawner = Make("BonusSpawner", null, Vector3.zero).AddComponent<BonusSpawner>();
        GameObject pickup = Cube("X2Pickup", prefabs, Vector3.zero, Vector3.one);
        pickup.GetComponent<BoxCollider>().isTrigger = true;
        pickup.AddComponent<BonusPickup>().bonusEffect = ScriptableObject.CreateInstance<X2Bonus>();
        bonusSpawner.bonusPrefabs = new[] { pickup };
    }

    private static GameObject Car(string name, Transform prefabs)
    {
        GameObject car = Cube(name, prefabs, new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 4f));
        car.layer = TrafficLayer;
        car.AddComponent<TrafficCar>();
        return car;
    }

    private static BoxData Box(string name, BoxData.BoxEffectType effect, Transform prefabs)
    {
        BoxData data = ScriptableObject.CreateInstance<BoxData>();
        data.name = name;
        data.effectType = effect;
        data.boxPrefab = Cube(name, prefabs, Vector3.zero, Vector3.one);
        data.boxPrefab.AddComponent<Box>();
        return data;
    }
}
