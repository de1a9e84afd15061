/*
 * Holds a traffic car's movement settings and hands per-frame motion to the behavior set through
 * SetBehavior; with none set, the car does not move. Init supplies the player and road manager. A
 * car that falls despawnDistanceBehindPlayer behind the player returns itself to TrafficPool.
 */
using UnityEngine;

public class TrafficCar : MonoBehaviour
{
    [Header("Движение")]
    public float forwardSpeed = 8f;
    public float laneChangeSpeed = 5f;
    public float despawnDistanceBehindPlayer = 30f;

    [HideInInspector] public GameObject originalPrefab;
    [HideInInspector] public RoadManager roadManager;
    [HideInInspector] public float laneChangeTimer;

    public float TargetX { get; set; }

    private Transform _playerTransform;
    private ICarBehavior _behavior;

    public void Init(Transform _player, RoadManager _roadManager)
    {
        _playerTransform = _player;
        roadManager = _roadManager;
        // Behaviors read and rewrite this timer; it starts at 2 to 5 seconds.
        laneChangeTimer = Random.Range(2f, 5f);
    }

    void Update()
    {
        // Делегируем движение поведению
        _behavior?.UpdateBehavior(this);

        // Логика деспавна
        if (_playerTransform != null && transform.position.z < _playerTransform.position.z - despawnDistanceBehindPlayer)
        {
            TrafficPool.Instance.ReturnCar(this);
        }
    }

    public void SetBehavior(ICarBehavior newBehavior)
    {
        _behavior = newBehavior;
    }

    // Универсальный метод для установки начальной позиции
    public void SetStartPosition(Vector3 position)
    {
        transform.position = position;
        // Setting TargetX with the position keeps the lateral easing from pulling the car toward
        // an earlier target.
        TargetX = position.x; // Устанавливаем целевую X-позицию равной начальной
    }
}
