using UnityEngine;

/// <summary>
/// One shared instance serves every car, so all per-car state (TargetX, laneChangeTimer) lives on
/// TrafficCar.
/// </summary>
public class RandomLaneChangingBehavior : ICarBehavior
{
    // Создаем единственный экземпляр поведения (Singleton)
    public static readonly RandomLaneChangingBehavior Instance = new RandomLaneChangingBehavior();

    private readonly float _minChangeTime = 2f; // Минимальное время между сменой полосы
    private readonly float _maxChangeTime = 5f; // Максимальное время между сменой полосы

    public void UpdateBehavior(TrafficCar car)
    {
        // Машина всегда едет вперед
        car.transform.Translate(Vector3.forward * car.forwardSpeed * Time.deltaTime);

        // Целенаправленно двигаем машину к TargetX
        Vector3 pos = car.transform.position;
        // Eases toward TargetX: at 60 fps with laneChangeSpeed 5, each frame closes about 8% of
        // the remaining gap.
        pos.x = Mathf.Lerp(pos.x, car.TargetX, Time.deltaTime * car.laneChangeSpeed);
        car.transform.position = pos;

        // И только после этого пытаемся сменить полосу
        car.laneChangeTimer -= Time.deltaTime;
        if (car.laneChangeTimer <= 0f)
        {
            ChangeLane(car);
            // Next change in 2 to 5 seconds, the same range TrafficCar.Init uses.
            car.laneChangeTimer = Random.Range(_minChangeTime, _maxChangeTime);
        }
    }

    private void ChangeLane(TrafficCar car)
    {
        if (car.roadManager != null)
        {
            // Получаем выбранную полосу и устанавливаем её как цель.
            car.TargetX = car.roadManager.GetRandomSideLaneX(car.TargetX);

            // Сбрасываем таймер в вызывающем методе (UpdateBehavior)
        }
    }
}
