/// <summary>
/// Strategy contract: an implementation updates the TrafficCar it is given each time it is called.
/// </summary>
public interface ICarBehavior
{
    void UpdateBehavior(TrafficCar car);
}
