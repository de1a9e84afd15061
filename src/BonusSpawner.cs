/*
 * Spawns bonus pickups forever from one coroutine started in Start. Each cycle waits a random time
 * within spawnInterval, then takes a random prefab from the shared pool and places it in a random
 * lane, spawnDistance ahead of the player at height 0.5. The pickup gets its prefab through Init
 * so it can return to the pool when collected.
 */
using System.Collections;
using UnityEngine;

public class BonusSpawner : MonoBehaviour
{
    [Tooltip("Минимальное и максимальное время между спавнами бонусов")]
    public Vector2 spawnInterval = new Vector2(10f, 20f);
    [Tooltip("Как далеко впереди игрока спавнить бонус")]
    public float spawnDistance = 100f;
    [Header("Настройки спавна")]
    public GameObject[] bonusPrefabs; // Префабы для спавна

    private Transform _playerTransform;

    void Start()
    {
        StartCoroutine(SpawnBonusRoutine());
    }

    IEnumerator SpawnBonusRoutine()
    {
        while (true)
        {
            // Ждем
            float waitTime = Random.Range(spawnInterval.x, spawnInterval.y);
            // Random.Range with floats includes both ends, so with the default (10, 20) each wait
            // lies between 10 and 20 seconds.
            yield return new WaitForSeconds(waitTime);

            // A skipped cycle has still waited, so the loop keeps its pace until prefabs, the road
            // manager and the player are available.
            if (bonusPrefabs.Length == 0 || RoadManager.Instance == null || RoadManager.Instance.playerTransform == null) continue;

            // Получаем координаты из RoadManager
            float randomX = RoadManager.Instance.GetRandomLaneX();
            float spawnZPosition = RoadManager.Instance.playerTransform.position.z + spawnDistance;

            Vector3 spawnPosition = new Vector3(randomX, 0.5f, spawnZPosition);
            // Спавним бонус
            GameObject selectedPrefab = bonusPrefabs[Random.Range(0, bonusPrefabs.Length)];
            // Берем из пула
            GameObject bonusObj = SimpleObjectPool.Instance.Get(selectedPrefab, spawnPosition, Quaternion.identity);
            BonusPickup bonusScript = bonusObj.GetComponent<BonusPickup>();
            if (bonusScript != null)
            {
                // Привязываем объект к префабу для возврата
                bonusScript.Init(selectedPrefab);
            }
        }
    }
}
