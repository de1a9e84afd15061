/*
 * Spawns, on a fixed timer, either a pooled static obstacle or a pooled traffic car in a random
 * lane, spawnDistance ahead of the object tagged Player. Start caches that player and the
 * RoadManager singleton, and Update counts time and calls SpawnObject each time the interval is
 * reached. currentSpawnInterval and currentObstacleChance are public but hidden from the
 * inspector, so they can only be changed from code at runtime.
 */
using UnityEngine;

namespace Obstacle
{
    public class ObstacleSpawner : MonoBehaviour
    {
        [Header("Статические препятствия")]
        public GameObject[] staticObstaclePrefabs; 
        
        [Header("Настройки спавна")]
        public float spawnDistance = 150f; 
        
        [HideInInspector] public float currentSpawnInterval = 1f; 
        [HideInInspector] public float currentObstacleChance = 0.2f; 

        private Transform _playerTransform;
        private RoadManager _roadManager;
        private float _timer;

        private void Start()
        {
            _playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
            _roadManager = RoadManager.Instance;
        }

        private void Update()
        {
            // Unity's null check also catches a destroyed player, which stops all spawning.
            if (_playerTransform == null) return;

            _timer += Time.deltaTime;
            if (_timer >= currentSpawnInterval)
            {
                // Resetting to zero drops the overshoot: with an interval of 1 and a timer of
                // 1.02, the next spawn is a full second later.
                _timer = 0f;
                SpawnObject();
            }
        }

        private void SpawnObject()
        {
            float randomX = _roadManager.GetRandomLaneX(); 
            float spawnZ = _playerTransform.position.z + spawnDistance;
            Vector3 spawnPos = new Vector3(randomX, 0, spawnZ);

            // With a chance of 0.2, about one spawn in five is a static obstacle. An empty prefab
            // array always gives a traffic car.
            if (staticObstaclePrefabs.Length > 0 && Random.value < currentObstacleChance)
            {
                GameObject prefab = staticObstaclePrefabs[Random.Range(0, staticObstaclePrefabs.Length)];
                // Uses the prefab's own height so the obstacle sits at its authored y.
                spawnPos.y = prefab.transform.position.y; 

                GameObject obj = SimpleObjectPool.Instance.Get(prefab, spawnPos, prefab.transform.rotation);
                StaticObstacle stat = obj.GetComponent<StaticObstacle>(); 
                // Any obstacle prefab gets the despawn logic, even one built without
                // StaticObstacle.
                if (stat == null) stat = obj.AddComponent<StaticObstacle>();
                stat.Init(_playerTransform, prefab);
            }
            else
            {
                // A null car skips this tick, so nothing spawns.
                TrafficCar car = TrafficPool.Instance.GetCar();
                if (car != null)
                {
                    car.Init(_playerTransform, _roadManager);
                    spawnPos.y = car.transform.position.y;
                    
                    car.SetStartPosition(spawnPos);
                    // Cars in lanes left of centre (x < 0) are turned 180° about y and face −z,
                    // toward the player. The others face +z.
                    car.transform.rotation = Quaternion.Euler(0, randomX < 0 ? 180 : 0, 0);

                    // Динамически назначаем стратегию спавнящейся машине в зависимости от шанса
                    if (Random.value < 0.5f) 
                        car.SetBehavior(RandomLaneChangingBehavior.Instance);
                    else 
                        car.SetBehavior(SimpleLaneFollowingBehavior.Instance);

                    // The car is activated only after its position, rotation and behavior are set.
                    car.gameObject.SetActive(true); 
                }
            }
        }
    }
}
