using Boxes;
using System.Collections;
using UnityEngine;

/// <summary>
/// Контроллер транспортного средства (грузовика).
/// Отвечает за автономное движение, спавн объектов и маневры.
/// </summary>
public class VanController : MonoBehaviour
{
    [Header("Движение")]
    public float forwardSpeed = 5f;
    public float moveSpeed = 10f;
    public float spawnInterval = 0.5f;
    public float boxEjectionForce = 2f;
    public float boxTorqueForce = 5f;

    [Header("Спавн коробок")]
    public BoxData[] availableBoxes; // Доступные типы коробок для спавна

    [Header("AI Уклонения")]
    public float detectionDistance = 40f;
    public LayerMask trafficLayer;

    private int _currentLaneIndex = 3; // Текущая полоса встречного движения
    private float _targetX;
    private bool _isChangingLane = false;
    private bool _isAlive = true; // Флаг состояния грузовика
    /// <summary>
    /// Summed once in Start; weight changes made later are not picked up by the weighted pick.
    /// </summary>
    private float _totalSpawnWeight; // Суммарный вес всех типов коробок

    // Буфер для избежания выделения памяти в куче при каждом просчете AI
    private int[] _safeLanesBuffer;

    void OnEnable()
    {
        GameEvents.OnPlayerDied += StopActivities;
    }

    void OnDisable()
    {
        GameEvents.OnPlayerDied -= StopActivities;
    }

    void Start()
    {
        // The van steers toward its placed X until the first evasion.
        _targetX = transform.position.x;

        _totalSpawnWeight = 0f;
        foreach (var box in availableBoxes)
        {
            _totalSpawnWeight += box.spawnWeight;
        }

        // Инициализируем буфер под максимально возможное количество полос
        _safeLanesBuffer = new int[RoadManager.Instance.GetLanesCount()];

        // Запускаем рутины спавна и проверки препятствий
        StartCoroutine(SpawnBoxesInfinitely());
        StartCoroutine(AvoidanceRoutine());
    }

    void Update()
    {
        if (!_isAlive) return;

        // Автономное движение вперед и боковой лерп
        transform.Translate(Vector3.forward * forwardSpeed * Time.deltaTime);

        Vector3 currentPos = transform.position;
        currentPos.x = Mathf.Lerp(currentPos.x, _targetX, Time.deltaTime * moveSpeed);
        transform.position = currentPos;
    }

    private void StopActivities()
    {
        _isAlive = false; // Своевременно отключаем спавн и маневры AI после смерти игрока
    }

    // --- Спавн коробок ---

    private IEnumerator SpawnBoxesInfinitely()
    {
        // _isAlive is tested before each wait, so a wait already running when the player dies
        // still ends in one spawn.
        while (_isAlive)
        {
            yield return new WaitForSeconds(spawnInterval);
            SpawnPhysicalBox();
        }
    }

    private void SpawnPhysicalBox()
    {
        BoxData boxType = GetRandomBoxType();

        if (boxType == null || boxType.boxPrefab == null) return;

        // 1. Запрашиваем объект напрямую из глобального пула
        GameObject boxObj = SimpleObjectPool.Instance.Get(boxType.boxPrefab, transform.position, Random.rotation);

        // 2. Инициализируем параметры (передаем ссылку на данные бокса и фиксируем префаб для возврата в пул)
        Box boxScript = boxObj.GetComponent<Box>();
        if (boxScript != null)
        {
            boxScript.Init(boxType);
        }

        // 3. Задаем физические силы и очищаем прошлые импульсы
        Rigidbody rb = boxObj.GetComponent<Rigidbody>();
        if (rb != null)
        {
            // Pooled boxes keep their last velocity; clearing it gives every box the same ejection
            // impulse.
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            // Thrown backward, toward the following player, with a random spin.
            rb.AddForce(Vector3.back * boxEjectionForce, ForceMode.Impulse);
            rb.AddTorque(Random.insideUnitSphere * boxTorqueForce, ForceMode.Impulse);
        }
    }

    private BoxData GetRandomBoxType()
    {
        // No box types means no spawn this tick.
        if (availableBoxes.Length == 0) return null;

        // Weighted pick: weights 1 and 3 give a total of 4; a roll of 2.5 passes 1 and stops at 4,
        // so the second box wins, three times as often as the first.
        float randomValue = Random.Range(0f, _totalSpawnWeight);
        float currentWeight = 0f;

        foreach (var boxData in availableBoxes)
        {
            currentWeight += boxData.spawnWeight;
            if (randomValue <= currentWeight)
            {
                return boxData;
            }
        }

        return null;
    }

    // --- AI Уклонения ---

    private IEnumerator AvoidanceRoutine()
    {
        while (_isAlive)
        {
            // Traffic is checked five times a second.
            yield return new WaitForSeconds(0.2f);

            // A lane change in progress blocks new evasions for its 0.6 seconds.
            if (!_isChangingLane && IsObstacleAhead())
            {
                TryToEvade();
            }
        }
    }

    private bool IsObstacleAhead()
    {
        // Casts along world forward from the van's own position, up to detectionDistance.
        return Physics.Raycast(transform.position, Vector3.forward, detectionDistance, trafficLayer);
    }

    private void TryToEvade()
    {
        int safeLanesCount = 0;
        int totalLanes = RoadManager.Instance.GetLanesCount();

        // Проверяем соседние полосы без использования LINQ-запросов
        for (int i = 0; i < totalLanes; i++)
        {
            // Only the current lane is skipped; every other lane, not just adjacent ones, is a
            // candidate.
            if (i == _currentLaneIndex) continue;

            float checkPosX = RoadManager.Instance.GetLaneX(i);
            Vector3 checkOrigin = new Vector3(checkPosX, transform.position.y, transform.position.z);

            if (!Physics.Raycast(checkOrigin, Vector3.forward, detectionDistance, trafficLayer))
            {
                // At most totalLanes - 1 entries are written, which the buffer sized in Start
                // holds.
                _safeLanesBuffer[safeLanesCount] = i;
                safeLanesCount++;
            }
        }

        // With no clear lane the van stays in place and tries again at the next check.
        if (safeLanesCount > 0)
        {
            // Безопасный выбор случайной полосы из буфера
            int randomSafeLane = _safeLanesBuffer[Random.Range(0, safeLanesCount)];
            StartCoroutine(ChangeLane(randomSafeLane));
        }
    }

    private IEnumerator ChangeLane(int newLaneIndex)
    {
        _isChangingLane = true;
        _currentLaneIndex = newLaneIndex;
        // Update lerps toward this X while the flag stays set for 0.6 seconds.
        _targetX = RoadManager.Instance.GetLaneX(newLaneIndex);
        yield return new WaitForSeconds(0.6f);
        _isChangingLane = false;
    }
}
