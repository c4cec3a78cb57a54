using UnityEngine;
using CarX;
using Race;
using Car = Race.Car;

public class SmokeController : CarController
{
    public ParticleSystem particleSystemRR;
    public ParticleSystem particleSystemRL;
    public ParticleSystem particleSystemFR;
    public ParticleSystem particleSystemFL;
    
    public override void SetActive(bool state)
    {
        base.SetActive(state);
    }
    
    public override void OnRaceStart()
    {
        base.OnRaceStart();
        // The other three wheels reuse clones of the RR system, which replace whatever was
        // assigned to them.
        particleSystemRL = Instantiate(particleSystemRR);
        particleSystemFL = Instantiate(particleSystemRR);
        particleSystemFR = Instantiate(particleSystemRR);
        
        // All four systems are stopped so that particles appear only through Emit.
        particleSystemRR.Stop();
        particleSystemRL.Stop();
        particleSystemFL.Stop();
        particleSystemFR.Stop();
    }

    /// <summary>
    /// One particle is emitted per frame for each smoking wheel, so smoke density follows the frame
    /// rate.
    /// </summary>
    void Update()
    {
        if (car != null)
        {
            if (car.carX.GetWheel(WheelIndex.RearRight).GetSmoke())
            {
                particleSystemRR.Emit(1);
            }
            
            if (car.carX.GetWheel(WheelIndex.RearLeft).GetSmoke())
            {
                particleSystemRL.Emit(1);
            }
            
            if (car.carX.GetWheel(WheelIndex.FrontRight).GetSmoke())
            {
                particleSystemFR.Emit(1);
            }
            
            if (car.carX.GetWheel(WheelIndex.FrontLeft).GetSmoke())
            {
                particleSystemFL.Emit(1);
            }

            // Each system follows its wheel after emitting.
            particleSystemRR.transform.position = car.wheelRR.transform.position;
            particleSystemRL.transform.position = car.wheelRL.transform.position;
            particleSystemFR.transform.position = car.wheelFR.transform.position;
            particleSystemFL.transform.position = car.wheelFL.transform.position;
        }
    }
}
