/*
 * Moves a traffic car forward in local space at its own speed and eases its x toward TargetX,
 * never choosing a new lane; one shared instance serves all cars.
 */
using UnityEngine;

public class SimpleLaneFollowingBehavior : ICarBehavior
{
    public static readonly SimpleLaneFollowingBehavior Instance = new SimpleLaneFollowingBehavior();

    public void UpdateBehavior(TrafficCar car)
    {
        car.transform.Translate(Vector3.forward * car.forwardSpeed * Time.deltaTime);

        Vector3 pos = car.transform.position;
        pos.x = Mathf.Lerp(pos.x, car.TargetX, Time.deltaTime * car.laneChangeSpeed);
        car.transform.position = pos;
    }
}
