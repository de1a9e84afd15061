// The road scene's jobs, R1 to R12, and the rules they rest on.
using System;
using System.Linq;
using System.Reflection;
using Boxes;
using Obstacle;
using Player;
using UnityEngine;
using Xunit;
using static Scene;

public class RoadTests
{
    private static Transform Truck => Find("Truck").transform;
    private static VanController Van => Get<VanController>("Van");
    /// <summary>
    /// A box kind from the van's list. As ScoreRules shows, kind 0 adds boxes, kind 1 takes them
    /// away and kind 2 counts as furniture.
    /// </summary>
    private static BoxData Kind(int index) => Van.availableBoxes[index];

    /// <summary>
    /// Unless traffic is asked for, the obstacle spawner is switched off, so no car or barrier
    /// appears.
    /// </summary>
    private static void StartRoad(bool traffic = false)
    {
        Start(0);
        if (!traffic) Find("ObstacleSpawner").SetActive(false);
        Do("wait 0.1");
    }

    /// <summary>Places a pooled car as ObstacleSpawner does.</summary>
    private static void CarAt(float x, float z)
    {
        TrafficCar car = TrafficPool.Instance.GetCar();
        car.Init(Truck, RoadManager.Instance);
        car.SetStartPosition(new Vector3(x, 0.5f, z));
        car.SetBehavior(SimpleLaneFollowingBehavior.Instance);
        car.gameObject.SetActive(true);
    }

    /// <summary>
    /// Takes the number after the first space of the box counter, so "Собрано: 4" gives 4.
    /// </summary>
    private static int Score => int.Parse(Text("BoxesText").Split(' ')[1]);

    /// <summary>
    /// Raises the collected event at once, without a box having to reach the truck.
    /// </summary>
    private static void Collect(int kind) => GameEvents.OnBoxCollected(Kind(kind));

    [Fact]
    public void R1_RoundStartsAtZeroAndTheTimerCountsUp()
    {
        StartRoad();
        Assert.Equal("Время: 00:00", Text("TimerText"));
        Assert.Equal("Собрано: 0", Text("BoxesText"));
        Assert.False(Find("EndScreen").activeSelf);
        // 65 seconds show as minutes and seconds, 01:05.
        Do("wait 65");
        Assert.Equal("Время: 01:05", Text("TimerText"));
    }

    [Fact]
    public void R2_ADragSlidesTheTruckWithATiltUpToTheLimit()
    {
        StartRoad();
        // R9 maps world x to screen as 540 + 72·x, so a 360-pixel drag asks for x 5, past the
        // limit. While the drag lasts, the truck leans between 1 and 15 degrees.
        Do("press 540 900", "move 900 900 5");
        float tilt = Truck.eulerAngles.y;
        Assert.InRange(tilt, 1f, 15f);
        Do("release", "wait 1");
        // The truck stops at the side limit of 4.5 while still moving forward.
        Assert.Equal(4.5f, Truck.position.x, 3);
        Assert.True(Truck.position.z > 20f);
        Do("press 1000 900", "move 0 900", "release", "wait 1");
        // A drag across the whole width to the left ends at the mirror limit, −4.5.
        Assert.Equal(-4.5f, Truck.position.x, 3);
    }

    [Fact]
    public void R3_SpeedsAndSpawnRatesFollowTheCurves()
    {
        StartRoad();
        Do("wait 60");
        // At 60 seconds truck and van both run at about 35. The spawner then waits about 0.95 s
        // between spawns and places an obstacle with a chance of about 0.3.
        Assert.InRange(Get<PlayerCarController>("Truck").forwardSpeed, 34.9f, 35.1f);
        Assert.InRange(Van.forwardSpeed, 34.9f, 35.1f);
        ObstacleSpawner spawner = Get<ObstacleSpawner>("ObstacleSpawner");
        Assert.InRange(spawner.currentSpawnInterval, 0.94f, 0.96f);
        Assert.InRange(spawner.currentObstacleChance, 0.29f, 0.31f);
    }

    [Fact]
    public void R4_TheRoadRecyclesItsRearmostSegmentThroughThePool()
    {
        StartRoad();
        GameObject first = Active("Road(Clone)").Single(r => r.transform.position.z == 0f);
        Do("wait 3");
        // Within three seconds the segment that began at z 0 is behind the truck and switched off.
        Assert.False(first.activeSelf);
        Do("wait 7");
        float[] starts = Active("Road(Clone)").Select(r => r.transform.position.z).OrderBy(z => z).ToArray();
        Assert.Equal(5, starts.Length);
        // Five segments are active, each starting 30 after the one before. The rearmost starts at
        // most 90 behind the truck.
        Assert.All(starts.Skip(1).Zip(starts), p => Assert.Equal(30f, p.First - p.Second));
        Assert.InRange(Truck.position.z - starts[0], 0f, 60f + 30f);
        // Only six segments were ever made in ten seconds, so later ones are reused objects.
        Assert.Equal(6, All.Count(go => go.name == "Road(Clone)"));
    }

    [Fact]
    public void R5_TrafficAndObstaclesAheadGoBackToTheirPoolsBehind()
    {
        StartRoad(traffic: true);
        // With the truck's collider off, traffic cannot end the round during the 40 seconds.
        Truck.GetComponent<BoxCollider>().enabled = false;
        Do("wait 40");
        GameObject[] cars = All.Where(go => go.name.EndsWith("(Clone)") && go.GetComponent<TrafficCar>() != null).ToArray();
        GameObject[] barriers = All.Where(go => go.name == "Barrier(Clone)").ToArray();
        // There are ten car objects in all, some inactive. Active cars are never more than 30.5
        // behind the truck, and active barriers never more than 20.5.
        Assert.Equal(10, cars.Length);
        Assert.NotEmpty(barriers);
        Assert.Contains(cars, c => !c.activeSelf);
        Assert.All(cars.Where(c => c.activeSelf), c => Assert.True(c.transform.position.z >= Truck.position.z - 30.5f));
        Assert.All(barriers.Where(b => b.activeSelf), b => Assert.True(b.transform.position.z >= Truck.position.z - 20.5f));
        Transform car = cars.First(c => c.activeSelf).transform;
        Vector3 from = car.position;
        Do("wait 0.5");
        // A car covers about 4 units along its forward axis in half a second, which is about 8 per
        // second.
        Assert.Equal(4f, Vector3.Dot(car.position - from, car.forward), 1);
        RoadManager.Instance.laneXPositions = new[] { -3.5f, 0f, 3.5f };
        // With lanes at −3.5, 0 and 3.5, a request from x 0 only ever answers 0 or 3.5, checked
        // twenty times.
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Contains(RoadManager.Instance.GetRandomSideLaneX(0f), new[] { 0f, 3.5f }));
    }

    [Fact]
    public void R6_TheVanThrowsBoxesBackAndChangesLaneAroundTraffic()
    {
        StartRoad();
        Do("wait 2");
        Rigidbody[] thrown = All.Where(go => go.activeInHierarchy && go.GetComponent<Box>() != null)
            .Select(go => go.GetComponent<Rigidbody>()).ToArray();
        // Two seconds in, three to five boxes are in the air, each moving back at −2 along z.
        Assert.InRange(thrown.Length, 3, 5);
        Assert.All(thrown, b => Assert.Equal(-2f, b.linearVelocity.z, 3));
        Assert.Equal(4.5f, Van.transform.position.x);
        // A car 20 ahead in the van's lane at 4.5 makes the van move left, below x 1.6, within a
        // second.
        CarAt(4.5f, Van.transform.position.z + 20f);
        Do("wait 1");
        Assert.True(Van.transform.position.x < 1.6f);
    }

    [Fact]
    public void R7_BoxesDrivenIntoAreCountedAndUncaughtOnesReturnAfter15Seconds()
    {
        StartRoad();
        // The truck goes to the left edge so the first thrown box passes it, and that box is kept.
        // At about 3 seconds the truck crosses right to catch later ones.
        Do("press 540 900", "move 0 900", "release", "wait 0.5");
        GameObject uncaught = All.First(go => go.activeInHierarchy && go.GetComponent<Box>() != null);
        Do("wait 2.5", "press 0 900", "move 1000 900", "release", "wait 3");
        Assert.NotEqual("Собрано: 0", Text("BoxesText"));
        Assert.True(uncaught.activeSelf);
        // The kept box was thrown within the first half second. It is still active at about 6
        // seconds and gone at about 16, after its 15-second life.
        Do("wait 10");
        Assert.False(uncaught.activeSelf);
    }

    [Fact]
    public void ScoreRules_MultiplierTruncationFloorAndFurniture()
    {
        StartRoad();
        int added = 0, lost = 0;
        Action onAdded = () => added++, onLost = () => lost++;
        GameEvents.OnBoxAddedToTruck += onAdded;
        GameEvents.OnBoxLostFromTruck += onLost;
        // Truncating comes before multiplying: 2.7 becomes 2 and the multiplier 2 makes 4. The 4
        // shows both in the counter and in four added-box events.
        Kind(0).effectValue = 2.7f;
        GameManager.Instance.SetScoreMultiplier(2);
        Collect(0);
        Assert.Equal("Собрано: 4", Text("BoxesText"));
        Assert.Equal(4, added);
        GameManager.Instance.SetScoreMultiplier(1);
        Kind(1).effectValue = 3f;
        // Kind 1 with value 3 takes 4 down to 1. A second one would reach −2 but stops at 0, and
        // only the four boxes that existed are reported lost.
        Collect(1);
        Assert.Equal("Собрано: 1", Text("BoxesText"));
        Collect(1);
        Assert.Equal("Собрано: 0", Text("BoxesText"));
        Assert.Equal(4, lost);
        // The counters are taken off the static events here so they do not outlive the test.
        GameEvents.OnBoxAddedToTruck -= onAdded;
        GameEvents.OnBoxLostFromTruck -= onLost;
        // A furniture box prints its message and leaves the count at 0.
        Assert.Contains("Собрана мебель!", Output(() => Collect(2)));
        Assert.Equal("Собрано: 0", Text("BoxesText"));
    }

    [Fact]
    public void R8_TheBedStacksColumnsRowsLayersAndThrowsTheTopBoxOff()
    {
        StartRoad();
        Transform bed = Find("BedPoint").transform;
        // Three columns and three rows make nine boxes per layer. So box 3 opens the second row at
        // z −1.05, and box 10 is the second column of the second layer.
        for (int i = 0; i < 11; i++) Collect(0);
        GameObject[] stacked = bed.Cast<Transform>().Select(t => t.gameObject).ToArray();
        Assert.Equal(11, stacked.Length);
        Assert.Equal(new Vector3(0f, 0f, -1.05f).ToString(), stacked[3].transform.localPosition.ToString());
        Assert.Equal(new Vector3(1.05f, 1.05f, 0f).ToString(), stacked[10].transform.localPosition.ToString());
        // A kind-1 box throws the top box off the bed. It becomes a free physics body with its
        // collider on, flies up and back within half a second, and is switched off within three
        // more.
        Collect(1);
        GameObject top = stacked[10];
        Assert.Null(top.transform.parent);
        Assert.False(top.GetComponent<Rigidbody>().isKinematic);
        Assert.True(top.GetComponent<Collider>().enabled);
        Do("wait 0.5");
        Assert.True(top.transform.position.y > bed.position.y + 1.05f);
        Assert.True(top.transform.position.z < bed.position.z);
        Do("wait 3");
        Assert.False(top.activeSelf);
        // The next box takes the freed place at (1.05, 1.05, 0).
        Collect(0);
        Assert.Equal(new Vector3(1.05f, 1.05f, 0f).ToString(), bed.Cast<Transform>().Last().localPosition.ToString());
    }

    [Fact]
    public void R9_APickupStartsTheX2BonusUntilItsCountdownEnds()
    {
        StartRoad();
        // A pickup can take up to 21 seconds to appear. The drag then steers the truck to its x
        // with the 540 + 72·x mapping.
        WaitUntil(() => Active("X2Pickup(Clone)").Length > 0, 21f);
        float x = Active("X2Pickup(Clone)")[0].transform.position.x;
        Do("press 540 900", $"move {540 + x * 1080f / 15f} 900", "release");
        WaitUntil(() => Find("BonusIcon").activeSelf, 6f);
        // The bonus countdown starts at 10 and the pickup is gone. While the bonus lasts, a box
        // counts 2.
        Assert.Equal("10", Text("BonusTimerText"));
        Assert.False(Active("X2Pickup(Clone)").Any());
        int before = Score;
        Collect(0);
        Assert.Equal(before + 2, Score);
        // At 9 seconds the countdown still shows. By 10.1 the icon and the countdown are hidden,
        // and a box counts 1 again.
        Do("wait 9");
        Assert.True(Find("BonusTimerText").activeSelf);
        Do("wait 1.1");
        Assert.False(Find("BonusIcon").activeSelf);
        Assert.False(Find("BonusTimerText").activeSelf);
        before = Score;
        Collect(0);
        Assert.Equal(before + 1, Score);
    }

    [Fact]
    public void R10_ACrashStopsTheTruckAndVanAndShowsTheScore()
    {
        StartRoad();
        Collect(0);
        // A car 10 ahead in the truck's lane at x 0 hits it within a second. The end screen shows
        // the one collected box.
        CarAt(0f, Truck.position.z + 10f);
        Do("wait 1");
        Assert.True(Find("EndScreen").activeSelf);
        Assert.Equal("Вы собрали: 1 коробок!", Text("FinalScoreText"));
        float truckZ = Truck.position.z, vanZ = Van.transform.position.z;
        Do("wait 1");
        // After the crash neither the truck nor the van moves.
        Assert.Equal(truckZ, Truck.position.z);
        Assert.Equal(vanZ, Van.transform.position.z);
    }

    [Fact]
    public void SecondDeath_DoesNotReopenOrRewriteTheEndScreen()
    {
        StartRoad();
        // The screen is closed by hand and a box is collected before the second death. That death
        // must neither show the screen again nor write the new count.
        GameEvents.OnPlayerDied();
        Find("EndScreen").SetActive(false);
        Collect(0);
        GameEvents.OnPlayerDied();
        Assert.False(Find("EndScreen").activeSelf);
        Assert.Equal("Вы собрали: 0 коробок!", Text("FinalScoreText"));
    }

    [Fact]
    public void R11_RestartReloadsTheSceneIntoANewRound()
    {
        StartRoad(traffic: true);
        Collect(0);
        CarAt(0f, Truck.position.z + 10f);
        // Restart after the crash brings back a fresh round: zeroed timer and counter, no end
        // screen, and the truck near z 0. The timer then runs again.
        Do("wait 3", "click RestartButton", "wait 0.1");
        Assert.Equal("Время: 00:00", Text("TimerText"));
        Assert.Equal("Собрано: 0", Text("BoxesText"));
        Assert.False(Find("EndScreen").activeSelf);
        Assert.True(Truck.position.z < 3f);
        Do("wait 2");
        Assert.Equal("Время: 00:02", Text("TimerText"));
    }

    [Fact]
    public void R12_TheCameraKeepsItsStartingOffset()
    {
        StartRoad();
        Transform camera = Find("Main Camera").transform;
        Do("press 540 900", "move 800 900", "release", "wait 2");
        // The camera keeps the offset (0, 5.5, −10) from the truck after a sideways move.
        Assert.Equal(new Vector3(0f, 5.5f, -10f).ToString(), (camera.position - Truck.position).ToString());
    }

    [Fact]
    public void VanPick_FollowsTheSpawnWeights()
    {
        StartRoad();
        Van.availableBoxes = new[] { Kind(0), Kind(1) };
        Kind(0).spawnWeight = 1f;
        Kind(1).spawnWeight = 3f;
        // Start is run again by reflection after the list and weights change, so the picks are
        // drawn from them.
        typeof(VanController).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Van, null);
        MethodInfo pick = typeof(VanController).GetMethod("GetRandomBoxType", BindingFlags.Instance | BindingFlags.NonPublic);
        // Weights 1 and 3 give the second kind three draws in four. That is about 3000 of 4000,
        // with 2800 to 3200 allowed.
        int second = Enumerable.Range(0, 4000).Count(_ => pick.Invoke(Van, null) == Kind(1));
        Assert.InRange(second, 2800, 3200);
    }
}
