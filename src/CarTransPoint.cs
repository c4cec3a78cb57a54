/*
 * Spawns a fully upgraded car at this point and keeps it pinned there as an obstacle until
 * released. Start creates the car, places it facing opposite this object's forward, optionally
 * applies the CarX setup and registers this as the car's obstacle. Update copies this position
 * onto the car each frame, keeping the car's own height.
 */
using UnityEngine;
using CarX;

public class CarTransPoint : DynamicObstacle
{
    Race race;
    CarDragRace car;
    public string carName;
    public string driverName = "opponent1";
    public CarController.CarXsetupData carXsetup = new CarController.CarXsetupData(true, true, 0, 0f, 0f, 0f);
    public TrafficAgent parentCar;

    protected override void Start()
    {
        base.Start();
        race = Race.Instance;
        car = race.CreateCar(carName, driverName, driverName == "player" ? 0 : -1);
        var upgrade = car.GetComponent<CarUpgradeData>();
        upgrade.upgrades = new UpgradeData2.UpgradeList(false).MaxUpgrades();

        car.transform.position = this.transform.position;
        car.transform.forward = -this.transform.forward;
        if (carXsetup.setupCarX)
            carXsetup.Setup(car);
        car.obstacle = this;
        
        StartObstacle(this, Severity(), null);
    }

    void Update()
    {
        if (car)
        {
            var pos = transform.position;
            pos.y = car.transform.position.y;
            car.transform.position = pos;
            car.transform.forward = -transform.forward;
        }
    }

    /// <summary>
    /// Releases the car: stops the obstacle, gives the car the parent traffic's velocity when one
    /// is set, and clears car so Update stops pinning it.
    /// </summary>
    public void Unhook()
    {
        StopObstacle();
        if (car.obstacle == this)
            car.obstacle = null;
        if (parentCar)
        {
            car.rigidbody.velocity = parentCar.velocity;
        }
        car.transform.parent = null;
        car = null;
    }
}
