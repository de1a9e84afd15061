using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed-size pools filled once in Awake; GetCar never creates cars later.
/// </summary>
public class TrafficPool : MonoBehaviour
{
    // Создаем Singleton, чтобы любая машина могла вызвать этот пул
    public static TrafficPool Instance { get; private set; } // Синглтон пула

    [Header("Настройки пула")]
    // Используем список, чтобы можно было настроить префабы и размер пула в инспекторе
    public List<PoolEntry> poolEntries;

    // Внутренний словарь для быстрого доступа к пулам
    private Dictionary<GameObject, Queue<TrafficCar>> _poolDictionary;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }

        // Инициализация пулов
        _poolDictionary = new Dictionary<GameObject, Queue<TrafficCar>>();

        foreach (var entry in poolEntries)
        {
            Queue<TrafficCar> objectPool = new Queue<TrafficCar>();
            for (int i = 0; i < entry.size; i++)
            {
                // Cars are parented to the pool and stay inactive until a caller activates them.
                GameObject trafficCar = Instantiate(entry.prefab, transform);
                // Принудительная установка нулевого поворота при рождении в пуле
                trafficCar.transform.rotation = Quaternion.identity;
                trafficCar.SetActive(false);
                TrafficCar trafficCarComponent = trafficCar.GetComponent<TrafficCar>();
                // Every pool prefab needs a TrafficCar component; each car records its prefab for
                // the return trip.
                trafficCarComponent.originalPrefab = entry.prefab;
                objectPool.Enqueue(trafficCarComponent);
            }
            // Each prefab may appear only once in poolEntries; a repeat makes Dictionary.Add
            // throw.
            _poolDictionary.Add(entry.prefab, objectPool);
        }
    }

    // Метод для получения машины из пула
    public TrafficCar GetCar()
    {
        if (poolEntries.Count == 0) return null;

        // Выбираем случайный тип машины для спавна
        PoolEntry entry = poolEntries[Random.Range(0, poolEntries.Count)];

        // The type is picked first; if its queue is empty, null is returned even when other types
        // still have cars.
        var objectPool = _poolDictionary[entry.prefab];

        if (objectPool.Count == 0)
        {
            Debug.LogWarning($"Пул для {entry.prefab.name} пуст!");
            return null;
        }

        // The car comes out inactive; the caller must position and activate it.
        return objectPool.Dequeue();
    }

    // Метод для возврата машины в пул
    public void ReturnCar(TrafficCar car)
    {
        if (car.originalPrefab != null && _poolDictionary.ContainsKey(car.originalPrefab))
        {
            car.gameObject.SetActive(false);
            _poolDictionary[car.originalPrefab].Enqueue(car);
        }
        else
        {
            // A car with no known prefab is destroyed instead of pooled.
            Debug.LogWarning($"Не удалось вернуть машину {car.name} в пул. Уничтожение...");
            Destroy(car.gameObject);
        }
    }

    // Класс для конфигурации пула, чтобы можно было легко настроить префабы и размер пула в инспекторе
    [System.Serializable]
    public class PoolEntry
    {
        public GameObject prefab; // Префаб машины для спавна
        /// <summary>
        /// Zero leaves an empty queue, so GetCar returns null whenever this type is picked.
        /// </summary>
        public int size; // Количество машин в пуле для этого префаба
    }
}
