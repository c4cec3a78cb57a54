/*
 * Produces the rpm shown on the tachometer and grades launches and gear shifts. Awake computes
 * launchAndShiftPoints, with index 0 for the launch and index n for gear n, and seeds rpm at idle.
 * On each physics step FixedUpdateImpl reads the simulated rpm. While climbing towards the target
 * it shows a smoothed value that hands over to the real rpm near the green zone. The grading
 * methods compare the rpm last computed with optimal and greenZoneWidth.
 */
using UnityEngine;

public class CarRpmInterpolator : PhysicsHandler
{
    private const float _fadeOutDuration = 0.15f;
    public const float GREEN_ZONE_START = 750f;
    public const float GREEN_ZONE = 333.333f;

    [SerializeField]
    private float startZoneCenter;

    [SerializeField]
    private float _speed = 10f;
    [SerializeField]
    private float switchToRealZone = 500f;

    private CarDragRace car;
    private CarX.Car carX;
    private CarRpmInterpolatorOld oldInterpolator;

    private float lastRpm;
    private float lastDelta;
    private float fadeOutTime;
    private float rpmIncreaseElapsed;
    private bool rpmIncrease;
    private float increaseSpeedKoef = 0.1f;

    private Grade shiftGrade;

    private float _interpolated;

    public Grade ShiftGrade
    {
        get { return shiftGrade; }
    }

    public float[] launchAndShiftPoints { get; private set; }

    public float rpm { get; private set; }

    public float maxRpm
    {
        get 
        {
            // Rounds the rev limiter down to whole thousands and adds one thousand: 7200 gives
            // 8000, and 7000 also gives 8000.
            return (Mathf.FloorToInt(carX.engineRevLimiter/1000f) + 1) * 1000;
        }
    }

    public float optimal
    {
        get
        {
            float val = maxRpm;
            if (carX.gear < carX.numGears)
            {
                val = car.onStart ? launchAndShiftPoints[0] : launchAndShiftPoints[car.carX.gear];
            }
            return val;
        }
    }

    public float greenZoneWidth
    {
        get
        {
            if (carX.gear < carX.numGears)
            {
                return car.onStart ? GREEN_ZONE_START : GREEN_ZONE;
            }

            return 0f;
        }
    }

    public bool isCasual
    {
        get
        {
            return true;
        }
    }

    public override void Awake()
    {
        base.Awake();

        car = GetComponent<CarDragRace>();
        carX = car.carX;
        UpdateShiftZones();

        _interpolated = rpm = carX.engineIdleRPM;

        oldInterpolator = gameObject.GetOrCreate<CarRpmInterpolatorOld>();
        oldInterpolator._speed = _speed;
    }

    public void UpdateShiftZones()
    {
        CarX.CarDesc desc = new CarX.CarDesc();
        carX.GetCarDesc(out desc);
        launchAndShiftPoints = CarCalculator.OptimalLaunchAndShiftPointsRpm(desc, carX.engineRevLimiter);

        if (startZoneCenter > Mathf.Epsilon)
        {
            // A positive startZoneCenter replaces the computed launch point with a fraction of the
            // rev limiter plus 375; 0.5 with a 7000 limiter gives 3875.
            launchAndShiftPoints[0] = startZoneCenter * carX.engineRevLimiter + 375f;
        }
    }

    public Grade UpdateAndGetShiftGrade()
    {
        if (car.onStart || car.isStarting)
        {
            shiftGrade = StatisticsUtils.LaunchGrade(rpm, launchAndShiftPoints[0]);
        }
        else if (!carX.isShifting && !car.isStarting)
        {
            // A BAD grade sticks until rpm falls below the lower edge of the green zone; while
            // shifting, the previous grade is returned unchanged.
            if (shiftGrade != Grade.BAD || rpm < optimal - greenZoneWidth)
            {
                shiftGrade = StatisticsUtils.ShiftGrade(rpm, carX.gear, launchAndShiftPoints);
            }
        }

        return shiftGrade;
    }

    public ExtGrade GetActionGrade()
    {
        Grade grade = UpdateAndGetShiftGrade();
        // Grades other than PERFECT and GOOD fall back to early or over, depending on whether rpm
        // has passed optimal.
        ExtGrade result = rpm <= optimal ? ExtGrade.early : ExtGrade.over;
        switch (grade)
        {
            case Grade.PERFECT:
                result = ExtGrade.perfect;
                break;

            case Grade.GOOD:
                result = ExtGrade.good;
                break;
        }

        return result;
    }

    public override void FixedUpdateImpl()
	{
		float deltaTime = Time.fixedDeltaTime;
		if (isCasual)
		{
			float carRpm = carX.rpm;

			// Сначала интерполируем физсимулируемый рпм.
			_interpolated = carRpm;

			// А потом плохоинтерполируем то, что показывается на тахометре
			float targetRpm = optimal - 100f;
			// Smoothing runs only while below 100 rpm short of optimal and neither shifting nor on
			// the start line; otherwise the physical rpm is shown. lastRpm holds the previous
			// smoothed value, not the displayed one.
			if ( !carX.isShifting && !car.onStart && lastRpm < targetRpm )
			{
				// расчет коэффициента интерполяции по рпм
				float increaseSpeed = increaseSpeedKoef;
				// вычисляем изменение РПМ
				float delta = _interpolated - lastRpm;
				// в зависимости от того пытался ли рпм на ресурс еще в последний момент быстро меняя направление, скорректируем перегиб
				if ((_interpolated > lastRpm) == rpmIncrease)
				{					
					// While the direction stays the same, the run time grows, which raises the
					// exponential catch-up factor, and the fade timer is rearmed.
					rpmIncreaseElapsed += deltaTime;
					fadeOutTime = _fadeOutDuration;
					// сохраняем последнее изменение РПМ!
					lastDelta = delta;
				}
				else
				{
					// время гашения 
					fadeOutTime -= deltaTime;
					if (fadeOutTime > 0f)
					{
						// On a direction change the value is held at the previous one, and the
						// last step decays linearly over 0.15 s instead of reversing at once.
						_interpolated = lastRpm;
						delta = lastDelta * fadeOutTime / _fadeOutDuration;
					}
					else
					{
						// Once the fade runs out, the new direction is adopted and the catch-up
						// factor restarts from exp(0) = 1.
						rpmIncreaseElapsed = 0f;
						rpmIncrease = _interpolated > lastRpm;
					}
				}

				// добавляем компенсацию перегиба
				increaseSpeed = Mathf.Min(1f / deltaTime, Mathf.Exp(rpmIncreaseElapsed));

				// The factor is capped at 1/deltaTime, so in the same-direction case a step closes
				// at most the whole gap; with a 0.02 s step the cap of 50 is reached after about
				// 3.9 s.
				_interpolated = lastRpm + deltaTime * delta * increaseSpeed;

				// With optimal 6000 and a width of 333.333 the threshold is 5666.667: below
				// 5166.667 the smoothed value shows, above the threshold the physical one, and at
				// 5416.667 the blend is halfway.
				float thresholdRpm = optimal - greenZoneWidth;
				if (carRpm < thresholdRpm - switchToRealZone)
				{
					// Вне целевой зоны - показываем интерполированный РПМ.
					rpm = _interpolated;
				}
				else if (thresholdRpm < carRpm)
				{
					// Внутри целевой зоны - показываем физический рпм.
					rpm = carRpm;
				}
				else
				{
					// При переходе из зоны в зону - плавно интерполируем.
					rpm = Mathf.Lerp(carRpm, _interpolated, (thresholdRpm - carRpm) / switchToRealZone);
				}
			}
			else
			{
				rpm = _interpolated;
			}
		}
		else
		{
			_interpolated = rpm = oldInterpolator.TahometerRPM;
		}
		lastRpm = _interpolated;
    }
	
	public enum ExtGrade
	{
		early = 0,
		good = 1,
		perfect = 2,
		over = 3
	}
}
