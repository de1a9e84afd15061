/*
 * Raises difficulty with play time. Each frame it adds elapsed time and reads three curves at that
 * time: the speed goes to the player and the van, and the spawn interval and obstacle chance go to
 * the spawner. With the default linear curves, at 60 seconds the speed is 35, the interval 0.95
 * and the chance 0.3.
 */
using Obstacle;
using Player;
using UnityEngine;

public class GameProgression : MonoBehaviour
{
    [Header("Ссылки на системы")]
    public PlayerCarController player;
    public ObstacleSpawner spawner;
    public VanController van;

    [Header("Графики сложности (Ось X - секунды игры)")]
    [Tooltip("Как растет скорость машины")]
    public AnimationCurve speedCurve = AnimationCurve.Linear(0, 20f, 120f, 50f);

    [Tooltip("Задержка между спавном. Чем ниже график, тем плотнее поток машин")]
    public AnimationCurve spawnIntervalCurve = AnimationCurve.Linear(0, 1.5f, 120f, 0.4f);

    [Tooltip("Шанс появления препятствий вместо авто ")]
    public AnimationCurve obstacleChanceCurve = AnimationCurve.Linear(0, 0.1f, 120f, 0.5f);

    private float _timeAlive = 0f;

    void Update()
    {
        _timeAlive += Time.deltaTime;

        // Непрерывно обновляем значения в системах, читая их из графиков
        float currentSpeed = speedCurve.Evaluate(_timeAlive);
        if (player != null) player.forwardSpeed = currentSpeed;
        if (van != null) van.forwardSpeed = currentSpeed;

        spawner.currentSpawnInterval = spawnIntervalCurve.Evaluate(_timeAlive);
        spawner.currentObstacleChance = obstacleChanceCurve.Evaluate(_timeAlive);
    }
}
