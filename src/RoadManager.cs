/*
 * Keeps a rolling strip of road pieces taken from the shared pool. Start lays initialRoads pieces
 * end to end from z 0. Update adds a piece ahead and returns the oldest once the player is far
 * enough past the oldest piece's start. The queue holds pieces oldest first, and _spawnZ is where
 * the next piece begins.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : MonoBehaviour
{
    public static RoadManager Instance { get; private set; }

    public GameObject roadPrefab;
    public int initialRoads = 5;
    public float roadLength = 30f;

    [Header("Настройки удаления")]
    public float safeDistanceBehind = 60f;
    public Transform playerTransform;

    [Header("Координаты полос")]
    public float[] laneXPositions = { -3.5f, 0f, 3.5f };

    private Queue<GameObject> _activeRoads = new Queue<GameObject>();
    private float _spawnZ = 0f;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }
    }

    void Start()
    {
        if (playerTransform == null) return;
        for (int i = 0; i < initialRoads; i++)
        {
            SpawnRoad();
        }
    }

    void Update()
    {
        if (playerTransform == null) return;
        // Вычисляем Z-позицию начала самой дальней дороги
        float oldestRoadStartZ = _spawnZ - (_activeRoads.Count * roadLength);

        // Условие: Если игрок отъехал дальше, чем safeDistanceBehind от начала дальней дороги
        if (playerTransform.position.z - oldestRoadStartZ > safeDistanceBehind)
        {
            // With 5 pieces of 30, _spawnZ is 150 and the oldest piece starts at 0. Past z 60, a
            // piece is added at 150 and the one at 0 is returned, so the count stays 5.
            SpawnRoad();
            RecycleOldestRoad();
        }
    }

    private void SpawnRoad()
    {
        GameObject road = SimpleObjectPool.Instance.Get(roadPrefab, Vector3.forward * _spawnZ, Quaternion.identity);
        _activeRoads.Enqueue(road);
        _spawnZ += roadLength;
    }

    private void RecycleOldestRoad()
    {
        if (_activeRoads.Count > 0)
        {
            GameObject oldestRoad = _activeRoads.Dequeue();
            SimpleObjectPool.Instance.ReturnToPool(roadPrefab, oldestRoad);
        }
    }

    public float GetRandomLaneX()
    {
        return laneXPositions[Random.Range(0, laneXPositions.Length)];
    }

    public float GetRandomSideLaneX(float currentX)
    {
        // Picks one of the first two lanes when left of centre, else one of the last two; with the
        // default lanes, -3.5 yields -3.5 or 0.
        if (currentX < 0f)
            return laneXPositions[Random.Range(0, 2)];
        else
            return laneXPositions[Random.Range(laneXPositions.Length - 2, laneXPositions.Length)];
    }

    public int GetLanesCount()
    {
        return laneXPositions.Length;
    }

    public float GetLaneX(int index)
    {
        // Out-of-range indexes are clamped, so index 3 with three lanes returns the last lane.
        return laneXPositions[Mathf.Clamp(index, 0, laneXPositions.Length - 1)];
    }
}
