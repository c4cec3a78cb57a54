// Stand-in for the CarX physics engine: holds the enabled cars and steps them when the game's FixedUpdate calls it.
using System.Collections.Generic;

namespace CarX
{
    public class Simulator
    {
        static Simulator _instance;
        readonly List<Car> cars = new List<Car>();

        public static Simulator instance
        {
            get { return _instance ?? (_instance = new Simulator()); }
        }

        internal void Add(Car car)
        {
            if (!cars.Contains(car))
                cars.Add(car);
        }

        internal void Remove(Car car)
        {
            cars.Remove(car);
        }

        // The cars that take part in this step: alive, enabled and not put to sleep.
        List<Car> Active()
        {
            cars.RemoveAll(c => !c);
            return cars.FindAll(c => c.activeX && c.isActiveAndEnabled);
        }

        // Traces the road under every wheel.
        public void UpdateWheels()
        {
            foreach (Car car in Active())
                car.TraceWheels();
        }

        // Reads the driver's inputs: starter, steering, automatic shifts.
        public void PreFixedTickUpdate()
        {
            foreach (Car car in Active())
                car.ReadInputs(UnityEngine.Time.fixedDeltaTime);
        }

        // Engine, gearbox and speed.
        public void FixedTickUpdate()
        {
            foreach (Car car in Active())
                car.Step(UnityEngine.Time.fixedDeltaTime);
        }

        // Moves the cars and turns their wheels.
        public void PostFixedTickUpdate()
        {
            foreach (Car car in Active())
                car.Move(UnityEngine.Time.fixedDeltaTime);
        }
    }
}
