// Stand-in for the CarX physics engine: the component on a wheel object that gives the wheel and its car.
using UnityEngine;

namespace CarX
{
    public class WheelAccessor : MonoBehaviour
    {
        // Which of the car's wheels this object shows.
        public WheelIndex index;

        Car _car;

        public Car car
        {
            get
            {
                if (!_car)
                    _car = GetComponentInParent<Car>();
                return _car;
            }
        }

        public IWheel wheel
        {
            get { return car ? car.GetWheel(index) : null; }
        }
    }
}

public class CARXWheelAccessor : CarX.WheelAccessor
{
}
