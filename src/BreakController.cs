/*
 * Drives the car's brake from a "break" slider each frame. While the slider is above zero, it
 * brakes by that amount and cuts throttle. When the slider drops to zero, or holds the same value
 * for resetOnUnchegedAfter seconds with no swipe touch active (or no Swipe resolved),
 * restoreCarAcc restores full throttle, shifts up from gear 0 and zeroes the slider.
 */
using UnityEngine;
using dependency;

public class BreakController : CarController
{
  public float resetOnUnchegedAfter = 0.1f;

  SliderProxy sliderProxy;
  Swipe swipe;
  float prevValue = 0f;
  float unchanged = 0f;

  void Start()
  {
    this.ResolveObject<Swipe>(out swipe, string.Empty, false);
    sliderProxy = this.ResolveType<SliderProxy>("break", true);
  }

  void restoreCarAcc()
  {
    car.carX.brake = 0f;
    car.carX.accelerate = 1f;
    if (car.carX.gear == 0)
    {
      car.carX.GearUp();
    }
    sliderProxy.SetValue(0f);
  }

  void Update()
  {
    if (!sliderProxy)
    {
      return;
    }
    
    if (sliderProxy.value > Mathf.Epsilon)
    {
      car.carX.brake = sliderProxy.value;
      car.carX.accelerate = 0f;

      if (Mathf.Abs(prevValue - sliderProxy.value) > Mathf.Epsilon)
      {
        unchanged = 0f;
        prevValue = sliderProxy.value;
      }
      else
      {
        // The timer grows only while the value stays within Mathf.Epsilon of the last recorded
        // one; any change restarts it from zero.
        unchanged += Time.deltaTime;
        if (unchanged >= resetOnUnchegedAfter && (swipe == null || swipe.touchCount < 1))
        {
          restoreCarAcc();
        }
      }
    }
    else
    {
      restoreCarAcc();
    }
  }
}
