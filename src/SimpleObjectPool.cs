using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Простой глобальный пул объектов для оптимизации сборки мусора.
/// </summary>
public class SimpleObjectPool : MonoBehaviour
{
    public static SimpleObjectPool Instance { get; private set; }

    // Словарь, который связывает префаб-образец с очередью его экземпляров
    private Dictionary<GameObject, Queue<GameObject>> _pools = new Dictionary<GameObject, Queue<GameObject>>();

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }
    }

    // Запрос объекта: берет из пула или создает новый, если пул пуст
    public GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        // Queues are keyed by the prefab reference, so callers must pass the same prefab to Get
        // and ReturnToPool.
        if (!_pools.ContainsKey(prefab))
        {
            _pools.Add(prefab, new Queue<GameObject>());
        }

        GameObject obj;
        if (_pools[prefab].Count > 0)
        {
            obj = _pools[prefab].Dequeue();
            // Reused objects keep their old component state; callers re-initialise them, as
            // Box.Init and the van's velocity reset do.
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
        }
        else
        {
            // New instances are not parented and join the queue only when returned.
            obj = Instantiate(prefab, position, rotation);
        }
        return obj;
    }

    // Возвращает объект в пул вместо уничтожения
    public void ReturnToPool(GameObject prefab, GameObject obj)
    {
        obj.SetActive(false);
        // An object whose prefab was never requested through Get is only deactivated, not queued.
        if (_pools.ContainsKey(prefab))
        {
            _pools[prefab].Enqueue(obj);
        }
    }
}
