/*
 * Simulates an engine and gearbox each physics step: engine angular velocity is integrated from a
 * torque curve, friction and turbo boost, then either spins freely or drives the powered wheels
 * through the current gear and clutch. FixedUpdate runs starter, gear shifting (which may override
 * throttle), fuel and stall checks, automatic clutch, turbo, the free or coupled branch, idle
 * control and body shake, in that order. MaxPower, MaxTorque and MinRpm are rebuilt each step from
 * copies taken in Awake, so runtime setters write the copies. Shifts toward gearWanted pass
 * through gear index 1 first.
 */
using UnityEngine;

public class IRDSDrivetrain : MonoBehaviour
{
    /// <summary>
    /// Multiplied by horsepower and step time to drain the fuel tank's mass, and reused with torque
    /// to drain nitroFuel.
    /// </summary>
    const float fuelPerHpSecond = 6.9298829E-05f;
    const float litersPerGallon = 3.7854118168f;


    public bool ConsumesFuel = true;

    public Transform FuelTankTransform;
	public IRDSWheel[] Wheels;
	public float[] GearRatios;
	public float FinalDriveRatio = 3.23f;
	public float MinRpm = 800f;
	public float MaxRpm = 6400f;
	public float MaxTorque = 664f;
	public float TorqueRpm = 4000f;
	public float TurboPsi = 15f;
	public float TurboRpm = 7000f;
	public float TurboAirPressure = 0f;
	public float PeakTurboPressure = 0f;
	private float turboThrottle;
	public float MaxPower = 317000f;
	public float PowerRpm = 5000f;
	public float EngineInertia = 0.3f;
	public float EngineBaseFriction = 25f;
	public float EngineRpmFriction = 0.02f;
	public float DifferentialLockCoefficient = 0f;
	public float throttleInput;
	public Vector3 EngineOrientation = Vector3.forward;
	public float idleThrottle;
	public float Rpm = 0f;
	public float currentPower = 0f;
	/// <summary>
	/// Unboosted power copied from MaxPower in Awake; FixedUpdate sets MaxPower to this times the
	/// turbo factor every step, so this is the value to change during play.
	/// </summary>
	public float OriginalPower;
	private float originalTorque = 0f;
	public float peakRpm = 0f;
	public float wheelTorqueSum = 0f;
	public bool Automatic = true;
	public enum DriveLine { DIRECT, TRANSMISSION }
	public DriveLine driveLine = DriveLine.DIRECT;
	/// <summary>
	/// Indexes GearRatios directly; shifts through gearWanted step via index 1 before reaching the
	/// target.
	/// </summary>
	public int currentGear = 2;
	private float engineAngularVelocity;
	/// <summary>
	/// MinRpm is reset from this on every running step, or zeroed when stalled or out of fuel.
	/// </summary>
	private float originalMinRpm;
	private Rigidbody carBody;

    /// <summary>
    /// Zero means use MaxRpm, filled in by Awake; above it CalcEngineTorque gives no torque and
    /// engine speed is pulled back to 95% of it.
    /// </summary>
    public float revLimiterRPM;

    public float shiftUpRpmPercent = 1;
    public float shiftDownRpmPercent = 0.5f;
    public float clutchInput;
    public float lastTimeShifted;
	public float lastStartEngineTime;
	public float engineStartingTime = 0.5f;
	public float engineCrankTime = 0.6f;
	public bool startEngine;

    /// <summary>
    /// When true FixedUpdate drives clutchInput itself; when false clutchInput is left as other
    /// code sets it, and shifts wait until it is below 0.3.
    /// </summary>
    public bool automaticClucth = true;
    public int gearWanted = 2;
    public float ShiftSpeed = 0.3f;
    public float fuelConsumptionMultiplier = 1;

    public float nitroFuel =100;
    public float nitroBoostDurability = 0.5f;
    public bool useNitro = false;

    public float engineTorque;
    public float engineRevUpToqrueMultiplier = 1;

	public float[] gearSpeed;
    public float heel_toeRPMPercent = 0.85f;
    public float heel_toeMinThrottle =0.5f;
    public float heel_toeMaxThrottle =1;
    public float autoThrottleForShiftingSpeed=5;
    public float maxThrottleToShiftDown = 0.5f;
    public float minThrottleToShiftup = 0.5f;
    public float minRPMPercentageToShiftDown = 0.4f;
    public float maxRPMPercentageToShiftUp = 1.2f;

    public float engineVacuumFriction;
    public float engineVacuumRPMFriction;

    public float engineShakeAmount;
    public float engineMaxShake;
    public float baseShake;
    public float idleRPMRoughness;

    public bool engineVertical;

    public bool shiftingDown = false;
    public bool shiftingUp = false;
    public bool autoHeel_ToeBrakeTech = false;

    public float throttlePlatePosition;

    public bool isShiftting = false;


	public bool engineStarted = false;



    public float GetRPM()
    {
        return Rpm;
    }
    public float GetCurrentPower()
    {
        return currentPower;
    }
    public float GetOriginalPower()
    {
        return OriginalPower;
    }
    public int GetGear()
    {
        return currentGear;
    }
    public float GetMaxPower()
    {
        return MaxPower;
    }
    public float GetPowerRPM()
    {
        return PowerRpm;
    }
    public float GetPSI()
    {
        return TurboPsi;
    }
    public float[] GetGearRatios()
    {
        return GearRatios;
    }
    public float GetFinalDriveRatio()
    {
        return FinalDriveRatio;
    }
    public float GetMaxRPM()
    {
        return MaxRpm;
    }
    public float GetMaxTorque()
    {
        return MaxTorque;
    }
    public float GetOriginalTorque()
    {
        return originalTorque;
    }
    public float GetMinRPM()
    {
        return MinRpm;
    }
    public float GetOriginalMinRPM()
    {
        return originalMinRpm;
    }
    public float GetEngineBaseFriction()
    {
        return EngineBaseFriction;
    }
    public float GetEngineRPMFriction()
    {
        return EngineRpmFriction;
    }
    public Vector3 GetEngineOrientation()
    {
        return EngineOrientation;
    }
    public float GetDifferentialLockCoefficient()
    {
        return DifferentialLockCoefficient;
    }
    public float GetEngineInertia()
    {
        return EngineInertia;
    }
    public float GetTurboAirPresure()
    {
        return TurboAirPressure;
    }
    public float GetTurboRPM()
    {
        return TurboRpm;
    }
    public bool GetFuelConsume()
    {
        return ConsumesFuel;
    }

    public void SetEngineBaseFriction(float Value)
    {
        EngineBaseFriction = Value;
    }
    public void SetEngineRPMFriction(float Value)
    {
        EngineRpmFriction = Value;
    }
    public void SetEngineOrientation(Vector3 Value)
    {
        EngineOrientation = Value;
    }
    public void SetDifferentialLockCoefficient(float Value)
    {
        // Same 0–100 range that Awake produces by scaling a 0–1 inspector value by 100.
        DifferentialLockCoefficient = Mathf.Clamp(Value, 0, 100);
    }
    public void SetEngineInertia(float Value)
    {
        EngineInertia = Value;
    }
    public void SetTurboRPM(float Value)
    {
        TurboRpm = Value;
    }
    public void SetFuelConsume(bool flag)
    {
        ConsumesFuel = flag;
    }

    public void SetTorqueRPM(float Value)
    {
        TorqueRpm = Value;
    }
    public float GetTorqueRPM()
    {
        return TorqueRpm;
    }

    /// <summary>
    /// During play MinRpm is overwritten from originalMinRpm each step, so the value goes there; in
    /// the editor the live field is set.
    /// </summary>
    public void SetMinRPM(float Value)
    {
        if (Application.isPlaying)
        {
            originalMinRpm = Value;
        }
        else
        {
            MinRpm = Value;
        }
    }
    public  void SetMaxRPM(float Value)
    {
        MaxRpm = Value;
    }
    public void SetFinalDriveRatio(float Value)
    {
        FinalDriveRatio = Value;
    }
    public void SetGearRatios(float[] Value)
    {
        GearRatios = Value;
    }
    public void SetTurboPSI(float Value)
    {
        TurboPsi = Value;
    }
    public void SetPowerRPM(float Value)
    {
        PowerRpm = Value;
    }
    /// <summary>
    /// During play MaxPower is rebuilt from OriginalPower and the turbo factor every step, so the
    /// copy is written instead.
    /// </summary>
    public void SetMaxPower(float Value)
    {
        if (Application.isPlaying)
        {
            OriginalPower = Value;
        }
        else
        {
            MaxPower = Value;
        }
    }
    public void SetGear(int Value)
    {
        currentGear = Value;
    }
    /// <summary>
    /// Same split as SetMaxPower: during play MaxTorque is rebuilt from originalTorque each step.
    /// </summary>
    public void SetMaxTorque(float Value)
    {
        if (Application.isPlaying)
        {
            originalTorque = Value;
        }
        else
        {
            MaxTorque = Value;
        }
    }
    public bool GetAutomatic()
    {
        return Automatic;
    }
    public void SetAutomatic(bool Value)
    {
        Automatic = Value;
    }

    /// <summary>
    /// Adds boost to a 14.7 psi base, e.g. TurboPsi 15 gives 29.7 / 14.7 ≈ 2.02 times power; reads
    /// OriginalPower during play because MaxPower already holds live boost.
    /// </summary>
    public float GetMaxPowerWithTurbo()
    {
        float turboFactor = (14.7f + TurboPsi) / 14.7f;
        if (Application.isPlaying)
        {
            return OriginalPower * turboFactor;
        }
        return MaxPower * turboFactor;
    }
    /// <summary>
    /// Same factor for torque, reading originalTorque during play for the same reason.
    /// </summary>
    public float GetMaxTorqueWithTurbo()
    {
        float turboFactor = (14.7f + TurboPsi) / 14.7f;
        if (Application.isPlaying)
        {
            return originalTorque * turboFactor;
        }
        return MaxTorque * turboFactor;
    }


    float Sqr(float x)
    {
        return x * x;
    }

    /// <summary>
    /// Returns torque at the current Rpm and, as side effects, updates currentPower and drains
    /// nitroFuel and tank fuel; FixedUpdate calls it once per step, so each extra call drains more
    /// fuel.
    /// </summary>
    public float CalcEngineTorque()
    {
        float result = 0f;
        if (Rpm < TorqueRpm)
        {
            // Rising side is a parabola that is 0 at 0 rpm and MaxTorque at TorqueRpm, e.g. Rpm
            // 2000, TorqueRpm 4000: (0.5 − 1)² = 0.25, so 0.75 × 664 = 498.
            result = MaxTorque * (-Sqr(Rpm / TorqueRpm - 1f) + 1f);
        }
        else
        {
            // Torque that gives MaxPower at PowerRpm; defaults give 317000 / (5000 × 2π / 60 ≈
            // 523.6) ≈ 605.4.
            float peakPowerTorque = MaxPower / (PowerRpm * 2f * Mathf.PI / 60f);
            // The denominator equals −(PowerRpm − TorqueRpm)², so with the absolute value taken
            // below the falling parabola passes exactly through peakPowerTorque at PowerRpm;
            // defaults give 58.6 / 1,000,000 ≈ 5.86e-5.
            float falloff = Mathf.Max(MaxTorque - peakPowerTorque, 0f) / (2f * TorqueRpm * PowerRpm - Sqr(PowerRpm) - Sqr(TorqueRpm));
            // At Rpm 5000 this is 664 − 5.86e-5 × 1000² ≈ 605.4; far above PowerRpm it turns
            // negative and is floored at zero.
            float torqueAfterPeak = MaxTorque - Mathf.Abs(falloff) * Sqr(Rpm - TorqueRpm);
            if (torqueAfterPeak > 0f)
            {
                result = torqueAfterPeak;
            }
            else
            {
                result = 0f;
            }
        }
        // Beyond revLimiterRPM the result is zero.
        if(Rpm > revLimiterRPM)
        {
            result = 0;
           
            result*=(revLimiterRPM/(Rpm*100));
            if(result<0)
            {
                result = 0;
            }
        }

       
        // A nearly stopped engine makes no torque, so it cannot pick up speed alone;
        // CheckStartEngine supplies the speed instead.
        if (Rpm <= 10)
        {
            result = 0;
        }
        if (useNitro && nitroFuel>0)
        {
            // Boost is 3 × nitroBoostDurability with a floor of 1.1, e.g. 0.5 gives 1.5; the
            // boosted torque then sets this step's nitroFuel drain.
            result *= Mathf.Clamp(3*nitroBoostDurability, 1.1f, float.MaxValue);
            nitroFuel -= result * fuelPerHpSecond * Time.fixedDeltaTime * Mathf.Clamp(nitroBoostDurability, 0.1f, float.MaxValue) * 10;

        }
        // Torque times angular velocity gives watts, divided by 745.7 W per hp, e.g. 500 Nm at
        // 4000 rpm is 500 × 418.9 ≈ 209,440 W ≈ 281 hp.
        currentPower = (result * 2f * Mathf.PI * Rpm) / 60f / 745.69987f;



        // The tank Rigidbody's mass is the fuel amount; below 0.001 nothing more is drained.
        if (FuelTankTransform != null && fuelTankBody.mass>=0.001f)
        {

            if (ConsumesFuel)
            {
                // The 0.0001 floor sits under the 0.001 threshold, so an emptied tank stays
                // counted as empty by FixedUpdate.
                fuelTankBody.mass = Mathf.Clamp(fuelTankBody.mass - (currentPower * fuelPerHpSecond * Time.fixedDeltaTime) * fuelConsumptionMultiplier, 0.0001f, float.MaxValue);

            }
        }
        if (nitroFuel < 0)
        {
            nitroFuel = 0;
        }
        return result;
    }
    public Rigidbody fuelTankBody;
    /// <summary>
    /// Copies inspector values into runtime state and precomputes per-gear top speeds; FixedUpdate
    /// relies on carBody, fuelTankBody and the original copies set here.
    /// </summary>
    void Awake()
	{
        if (revLimiterRPM == 0)
        {
            revLimiterRPM = MaxRpm;
        }

        gearWanted = currentGear;


        // Exact match only; any other value makes FixedUpdate follow transform.right instead of
        // transform.forward.
        if (EngineOrientation == Vector3.forward)
        {
            engineVertical = true;
        }


        // Falls back to a child named FuelTank; without one FixedUpdate skips the whole engine
        // simulation.
        if (FuelTankTransform == null)
        {
            FuelTankTransform = transform.Find("FuelTank");
        }
        if (FuelTankTransform != null && fuelTankBody == null)
        {
            fuelTankBody = FuelTankTransform.GetComponent<Rigidbody>();
        }


        gearSpeed = new float[GearRatios.Length];
        for (int i = 0; i < GearRatios.Length; i++)
        {
            // Speed at MaxRpm per gear: wheel rpm × circumference is m/min, × 60 / 1000 is km/h, /
            // 3.6 is m/s; e.g. 6400 / 3.23 ≈ 1981 rpm on a 0.3 m wheel ≈ 224 km/h ≈ 62.3 m/s.
            // Reads Wheels[0], so Wheels needs an entry.
            gearSpeed[i] = ((MaxRpm / (FinalDriveRatio * GearRatios[i])) * Wheels[0].Radius * 2f * Mathf.PI * 60f / 1000f / 3.6f);
            // A zero ratio divides by zero, so such a gear is recorded as unlimited speed.
            if (float.IsNaN(gearSpeed[i])|| float.IsInfinity(gearSpeed[i]))
            {
                gearSpeed[i] = float.MaxValue;
            }

        }
		carBody = GetComponent<Rigidbody>();
		OriginalPower = MaxPower;
		originalTorque = MaxTorque;
		originalMinRpm = MinRpm;
		// Inspector value is read as a 0–1 fraction and stored as 0–100, the scale the
		// differential term in FixedUpdate uses.
		DifferentialLockCoefficient = Mathf.Clamp01(DifferentialLockCoefficient) * 100f;
		Rpm = 0f;
	}   


    /// <summary>
    /// Marks each wheel in Wheels, as assigned at this point, as powered.
    /// </summary>
    private void Start()
    {
        foreach (IRDSWheel ws in Wheels)
        {
            ws.isPoweredWheel = true;
        }
    }
    /// <summary>
    /// Any collision makes a kinematic car body dynamic so physics acts on it.
    /// </summary>
    void OnCollisionEnter()
    {
        if (carBody.isKinematic)
        {
            carBody.isKinematic = false;
        }
    }
    void FixedUpdate()
	{

        // The axis is refreshed from the car's rotation every step; reaction, starter and shake
        // torques all act along it.
        if (engineVertical)
        {
            EngineOrientation = transform.forward;
        }
        else
        {
            EngineOrientation = transform.right;
        }
        CheckStartEngine();
        // Without a fuel tank transform nothing below runs, so Rpm, clutch and wheel drive stay
        // untouched.
        if (FuelTankTransform != null)
        {
            
            bool fuelIsAbove0 = false;
            if (fuelTankBody.mass>=0.001f)
            {
                fuelIsAbove0 = true;
            }
            
            throttleInput = Mathf.Clamp01(throttleInput);

            DoGearShifting();
            // Recorded after DoGearShifting's heel-toe and shift overrides but before the stall
            // check can zero throttleInput.
            throttlePlatePosition = throttleInput;
            // Below 10 rpm or out of fuel the engine counts as stalled: throttle is cut and MinRpm
            // zeroed, which also disables the idle floor below. engineAngularVelocity is left
            // alone, so the starter can still raise it.
            if (fuelIsAbove0 && Rpm >= 10)
            {
                MinRpm = originalMinRpm;
            }
            else
            {
                throttleInput = 0;
                Rpm = 0;
                engineStarted = false;
                MinRpm = 0;
            }
            if (automaticClucth)//automatic clucth
            {
                // Engages 0.05 per step, so from 0 it reaches 1 in 20 steps unless a test below
                // drops it.
                clutchInput += 0.05f;

                // && binds tighter than ||, so the last test is Rpm at or above the limit with
                // throttle below maxThrottleToShiftDown; the limit is revLimiterRPM when that
                // exceeds MaxRpm, else 1.3 × MaxRpm. Any true test disengages fully.
                if (Rpm <= MinRpm * 1.1f || Rpm > (MaxRpm * 1.3f) || (Rpm <= MinRpm * 1.2f && throttleInput == 0) || Rpm >= (revLimiterRPM>MaxRpm?revLimiterRPM: (MaxRpm * 1.3f)) && throttleInput < maxThrottleToShiftDown)
                {
                    clutchInput = 0;
                }

                if(isShiftting)
                {
                    // 0.29 is just under the 0.3 point below which the engine runs decoupled, so a
                    // shift always happens with the engine free.
                    clutchInput = 0.29f;
                }
                clutchInput = Mathf.Clamp01(clutchInput);
            }
            // turboThrottle moves toward the throttle by 0.05 per step, so going from 0 to full
            // takes 20 steps.
            if (turboThrottle < throttleInput)
            {
                turboThrottle += 0.05f;
            }
            else
            {
                turboThrottle -= 0.05f;
            }
            turboThrottle = Mathf.Clamp01(turboThrottle);
            // Boost follows the rpm curve from CalcTurbo, scaled by the lagged throttle.
            TurboAirPressure = Mathf.Lerp(0f, CalcTurbo(), turboThrottle);
            if (PeakTurboPressure < TurboAirPressure)
            {
                PeakTurboPressure = TurboAirPressure;
            }
            if (peakRpm < Rpm)
            {
                peakRpm = Rpm;
            }
            // Limits are rebuilt from the unboosted copies every step so the factor never
            // compounds; CalcEngineTorque reads these boosted values.
            float turboFactor = (14.7f + TurboAirPressure) / 14.7f;
            MaxPower = OriginalPower * turboFactor;
            MaxTorque = originalTorque * turboFactor;
            float totalRatio = GearRatios[currentGear] * FinalDriveRatio;
            // Engine inertia felt at the wheels grows with the square of the overall ratio, e.g. 3
            // × 3.23 ≈ 9.69 gives about 93.9 × EngineInertia.
            float reflectedInertia = EngineInertia * Sqr(totalRatio);
            // The vacuum terms scale with 1 − throttle, adding engine braking only as the throttle
            // closes.
            float engineFriction = EngineBaseFriction + Rpm * EngineRpmFriction + (engineVacuumFriction + Rpm * engineVacuumRPMFriction) * (1f - throttleInput);
            // The larger of driver throttle and idle throttle feeds the curve, which holds the
            // engine near MinRpm when idling.
            engineTorque = CalcEngineTorque() * ((throttleInput > idleThrottle) ? throttleInput : idleThrottle);
            wheelTorqueSum = 0f;
            // With a zero ratio or clutch below 0.3 the engine revs freely and only pushes back on
            // the car body.
            if (totalRatio == 0f || clutchInput < 0.3f)
            {
                float engineAcceleration = (engineTorque - engineFriction) / EngineInertia;
                // Limiter is skipped while shifting; the cap is 95% of the limit, e.g. 6400 rpm
                // becomes 6080 rpm.
                if((engineAngularVelocity * 9.549296f) > revLimiterRPM && !isShiftting)
                {
                    engineAngularVelocity = (revLimiterRPM / 9.549296f) * 0.95f;//9.549296 -> constant for converting rad/s to rpm
                }
                // Inside FixedUpdate Time.deltaTime is the fixed step; engine speed never goes
                // negative.
                engineAngularVelocity = Mathf.Max(0, engineAngularVelocity + engineAcceleration * Time.deltaTime);
                for (int j = 0; j < Wheels.Length; j++)
                {
                    // Clears the coupling terms the coupled branch writes, so wheels carry no
                    // engine load while decoupled.
                    Wheels[j].ExtraInertia = 0f;
                    Wheels[j].UnusedCoefficient = 0f;
                    Wheels[j].MaterialSlipOffset = 0f;
                }
                // Reaction torque on the body opposite the engine axis, so revving rocks the car.
                Vector3 reactionTorque = -EngineOrientation * engineTorque;
                if (!float.IsNaN(reactionTorque.sqrMagnitude))
                {
                    carBody.AddTorque(engineRevUpToqrueMultiplier * reactionTorque);
                }
            }
            else
            {
                // At 1 m/s or less with no throttle no torque is sent, so an idling car does not
                // creep.
                if (carBody.velocity.sqrMagnitude <= 1f && throttleInput == 0f)
                {
                    engineTorque = 0f;
                }
                float wheelShare = 1f / Wheels.Length;
                float averageWheelVelocity = 0f;
                float inertiaClutch = clutchInput;
                float roadTorque = 0f;
                // Exact equality only; at this point an automatic clutch reflects just 0.1 of
                // engine inertia and braking while drive still scales with clutchInput.
                if (clutchInput == 0.3f && automaticClucth)
                {
                    inertiaClutch = 0.1f;
                }
                for (int k = 0; k < Wheels.Length; k++)
                {
                    averageWheelVelocity += Wheels[k].AngularVelocity * wheelShare;
                    // Average road resistance torque per wheel, subtracted from engine torque
                    // before it is shared.
                    roadTorque += (Mathf.Abs(Wheels[k].roadforce) * Wheels[k].Radius);
                }
                roadTorque *= wheelShare;
                float extraTorque = 0f;
                float drivenWheelVelocity = 0f;
                engineTorque -= roadTorque;
                for (int l = 0; l < Wheels.Length; l++)
                {
                    // Pulls each wheel toward the average wheel speed in proportion to the 0–100
                    // lock coefficient; at 0 the wheels turn independently.
                    float differentialTorque = (averageWheelVelocity - Wheels[l].AngularVelocity) * DifferentialLockCoefficient;
                    Wheels[l].ExtraInertia = reflectedInertia * wheelShare * inertiaClutch;
                    // Reflected engine braking, present only while the throttle is not fully open.
                    Wheels[l].UnusedCoefficient = engineFriction * totalRatio * wheelShare * inertiaClutch * (1f - throttleInput);
                    // Net torque, scaled by clutch engagement, is integrated over the wheel's own
                    // inertia plus the reflected engine inertia.
                    Wheels[l].AngularVelocity += ((engineTorque + extraTorque) * totalRatio * wheelShare + differentialTorque - Wheels[l].UnusedCoefficient) * clutchInput * Time.deltaTime / (Wheels[l].GetInertia() + Wheels[l].ExtraInertia);
                    // wheelTorqueSum ends up as the average CurrentSlipRatio of these wheels,
                    // signed by the gear ratio afterwards.
                    wheelTorqueSum += Wheels[l].CurrentSlipRatio * wheelShare;
                    drivenWheelVelocity += Wheels[l].AngularVelocity * wheelShare;
                }
                if ((engineAngularVelocity * 9.549296f) > revLimiterRPM && !isShiftting)
                {
                    engineAngularVelocity = (revLimiterRPM / 9.549296f) * 0.95f;//9.549296 -> constant for converting rad/s to rpm
                }
                float drivenEngineVelocity = drivenWheelVelocity * totalRatio;
                float velocityDifference = engineAngularVelocity - drivenEngineVelocity;
                // Engine speed moves 30% of the way toward what the wheels imply each step, e.g.
                // 500 rad/s against 400 gives 470.
                engineAngularVelocity -= velocityDifference * 0.3f;
            }

            wheelTorqueSum *= Mathf.Sign(totalRatio);
            // 9.549296 is 60 / 2π, turning rad/s into rpm; later floors may still raise Rpm this
            // step.
            Rpm = engineAngularVelocity * 9.549296f;//9.549296 -> constant for converting rad/s to rpm
            // In gears 0 and 2 the idle target rises with throttle by up to MaxRpm / 3, e.g. about
            // 2133 rpm at full throttle with MaxRpm 6400; MinRpm is reassigned next step.
            if (currentGear == 2 || currentGear == 0)
            {
                MinRpm += throttleInput * MaxRpm / 3f;
            }
            if ((Rpm < 10 && !automaticClucth))
            {
                Rpm = 0;
            }
            else
            {
                // Proportional idle control: 10 × the fraction Rpm falls below MinRpm, plus noise,
                // clamped to 0–1; e.g. MinRpm 800, Rpm 760 gives 0.5, and 720 rpm or less gives
                // full idle throttle.
                idleThrottle = (1f - Rpm / MinRpm + (UnityEngine.Random.Range(-idleRPMRoughness, idleRPMRoughness))) * 10;
            }

            // MinRpm is zero when stalled, so Rpm / MinRpm gives NaN (0/0) or −∞; NaN is reset
            // here and −∞ is clamped to 0 below.
            if(float.IsNaN(idleThrottle))
            {
                idleThrottle = 0;
            }
            idleThrottle = Mathf.Clamp01(idleThrottle);

            if (Rpm == 0)
            {
                engineStarted = false;
            }


            if (engineStarted)
            {
                if (fuelIsAbove0)
                {
                    // Holds the reported Rpm at MinRpm with an automatic clutch, or a manual one
                    // above half throttle; only Rpm changes, and next step's torque lookup reads
                    // it before engine speed replaces it.
                    if (Rpm < MinRpm && automaticClucth|| Rpm < MinRpm && !automaticClucth && throttleInput>0.5f)
                    {
                        Rpm = MinRpm;
                    }
                }
            }


            // 2 with no load, falling to 1 at full torque, so shake is strongest when the engine
            // is lightly loaded.
            float powerTorqueRatio = -1 * Mathf.Clamp01(engineTorque / MaxTorque) + 2;
            engineShakeAmount = idleRPMRoughness * (((Mathf.Clamp(-Rpm * powerTorqueRatio + UnityEngine.Random.Range(-engineMaxShake, engineMaxShake) , float.MinValue, float.MaxValue)) / (MaxRpm) + (UnityEngine.Random.Range(-baseShake, baseShake) + throttleInput * baseShake) / (MaxRpm)) * 10);
            // peakRpm only rises, so the sign is positive except on a step where Rpm has just
            // passed the stored peak.
            Vector3 torque = -EngineOrientation * engineShakeAmount * MaxTorque * Mathf.Sign(peakRpm - Rpm);
            if (!float.IsNaN(torque.sqrMagnitude))
            {
                carBody.AddTorque(torque);
            }
		}
		

    }



	/// <summary>
	/// Starter run each step after StartEngine: for engineCrankTime the body is shaken with random
	/// torque up to ±10 × MaxTorque, then for engineStartingTime engine speed is raised, then the
	/// engine is marked started.
	/// </summary>
	void CheckStartEngine()
	{
		if (startEngine) {
			if(UnityEngine.Time.time-lastStartEngineTime<engineCrankTime)
			{
				Vector3 torque = -EngineOrientation * UnityEngine.Random.Range(-MaxTorque*10, MaxTorque*10);
				if (!float.IsNaN(torque.sqrMagnitude))
				{
					carBody.AddTorque(engineRevUpToqrueMultiplier * torque);
				}
			}
			else if(UnityEngine.Time.time-lastStartEngineTime<engineStartingTime+engineCrankTime)
			{
				// Adds 10 rad/s per step, capped at 2.5 × originalMinRpm, e.g. 800 gives 2000 rpm
				// ≈ 209.4 rad/s; the idle throttle boost feeds this step's torque before
				// FixedUpdate recomputes it.
				engineAngularVelocity +=10;
				engineAngularVelocity = UnityEngine.Mathf.Clamp(engineAngularVelocity, 0, (originalMinRpm*2.5f) / 9.549296f);//9.549296 -> constant for converting rad/s to rpm
				idleThrottle +=0.25f;
			}
			else
			{
				startEngine = false;
				engineStarted = true;
			}
		
		}
	}
	public void StartEngine()
	{
		// Ignored while the engine already turns at 100 rpm or more.
		if (Rpm < 100) {
			startEngine = true;

			lastStartEngineTime =  UnityEngine.Time.time;
		}
	}
    /// <summary>
    /// Immediate two-stage shift: from any gear but 1 it drops into gear 1 and records the time; a
    /// later call, once shiftSpeed seconds have passed and the clutch allows, engages wantedGear.
    /// </summary>
    public void changeGearToTarget(int wantedGear, float shiftSpeed)
    {
        gearWanted = wantedGear;
        if (currentGear!= gearWanted)
        {
            if (currentGear != 1)
            {
                if (gearWanted < currentGear)
                {
                    shiftingDownSoundSignal = true;
                    shiftingDown = true;
                }
                else
                {
                    shiftingUpSoundSignal = true;
                    shiftingUp = true;
                }
                currentGear = 1;
                isShiftting = true;
                shiftingSoundSignal = true;
                lastTimeShifted = UnityEngine.Time.time;

            }
            else if (UnityEngine.Time.time - lastTimeShifted > shiftSpeed)// neutral
            {
                // An automatic clutch always allows the shift; a manual one must be below 0.3, the
                // same point where FixedUpdate decouples the engine.
                if (automaticClucth || (!automaticClucth && clutchInput < 0.3f))
                {
                    if (!isShiftting)
                    {
                        isShiftting = true; // for shifting sound
                        shiftingSoundSignal = true;
                        if (gearWanted < currentGear)
                        {
                            shiftingDownSoundSignal = true;
                            shiftingDown = true;
                        }
                        else
                        {
                            shiftingUpSoundSignal = true;
                            shiftingUp = true;
                        }
                    }
                    currentGear = (gearWanted);
                    lastTimeShifted = UnityEngine.Time.time;
                }
            }

       }
    }
	/// <summary>
	/// Same two-stage shift toward gearWanted, run from FixedUpdate with ShiftSpeed as the wait,
	/// e.g. 3 to 4 with 0.3: gear 1 at time t, gear 4 on the first step after t + 0.3.
	/// </summary>
	void DoGearShifting()
	{
		if (UnityEngine.Time.time - lastTimeShifted > ShiftSpeed) {
			if (currentGear != gearWanted && (automaticClucth || (!automaticClucth && clutchInput < 0.3f))) {

				if (currentGear != 1) {
					currentGear = 1;
					isShiftting = true;
                    shiftingSoundSignal = true;
                    lastTimeShifted = UnityEngine.Time.time;
                } else if (currentGear != gearWanted) {
                    if (!isShiftting)
                    {
                        isShiftting = true;
                        shiftingSoundSignal = true;
                        if (gearWanted < currentGear)
                        {
                            shiftingDownSoundSignal = true;
                            shiftingDown = true;
                        }
                        else
                        {
                            shiftingUpSoundSignal = true;
                            shiftingUp = true;
                        }
                    }
                    currentGear = gearWanted;
					lastTimeShifted = UnityEngine.Time.time;
				}

			}
		} else if (currentGear == gearWanted) {
			// Flags clear on the first step after the target gear engages, while still inside the
			// ShiftSpeed window.
			shiftingUp = false;
            shiftingDown = false;
			isShiftting = false;
		}

        //auto heel_toe
        if (autoHeel_ToeBrakeTech && shiftingDown && currentGear == 1 && gearWanted != 1)
        {
            // Blip while in gear 1 on a downshift: heel_toeMaxThrottle until Rpm passes
            // heel_toeRPMPercent of MaxRpm, then throttle is capped at heel_toeMinThrottle.
            if (Rpm <= (MaxRpm * heel_toeRPMPercent))
            {
                throttleInput = heel_toeMaxThrottle;
            }
            else if(throttleInput > heel_toeMinThrottle)
            {
                throttleInput = heel_toeMinThrottle;
            }
        }

        //auto throttle for shifting
        if (autoThrottleForShiftingSpeed != 0)
        {
            // Equivalent to not (autoHeel_ToeBrakeTech and shiftingDown), so fading is skipped
            // only during a heel-toe downshift.
            if (autoHeel_ToeBrakeTech && !shiftingDown || !autoHeel_ToeBrakeTech)
            {
                if (autoThrottleForShifting && isShiftting && throttleInput > 0)
                {
                    // Fades throttle to zero over ShiftSpeed / autoThrottleForShiftingSpeed
                    // seconds, e.g. 0.3 / 5 = 0.06 s.
                    throttleInput = Mathf.Lerp(throttleInput, 0, (Time.time - lastTimeShifted) / (ShiftSpeed / autoThrottleForShiftingSpeed));
                }
            }
        }
    }

    /// <summary>
    /// Shifts in this class only ever set these to true.
    /// </summary>
    public bool shiftingDownSoundSignal;
    public bool shiftingUpSoundSignal;
    public bool shiftingSoundSignal;
    public bool autoThrottleForShifting;
    /// <summary>
    /// Only moves gearWanted, up to the last ratio index; DoGearShifting performs the actual
    /// change.
    /// </summary>
    public void ShiftUp()
    {
        if (gearWanted < GearRatios.Length - 1)
        {
            gearWanted++;
            shiftingUp = true;
            shiftingUpSoundSignal = true;
        }
    }

    /// <summary>
    /// Lower bound is index 0; the change is again left to DoGearShifting.
    /// </summary>
    public void ShiftDown()
    {
        if (gearWanted > 0)
        {
            gearWanted--;
            shiftingDown = true;
            shiftingDownSoundSignal = true;
        }
    }

    /// <summary>
    /// Parabola reaching TurboPsi at TurboRpm, e.g. 3500 of 7000 rpm gives 0.75 × 15 = 11.25 psi;
    /// flat at TurboPsi above TurboRpm or MaxRpm, floored at zero when negative, and zero for
    /// negative Rpm.
    /// </summary>
    public float CalcTurbo()
	{
		float result;
		if (Rpm < TurboRpm)
		{
			result = TurboPsi * (-Sqr(Rpm / TurboRpm - 1f) + 1f);
		}
		else
		{
			float maxPressure = TurboPsi;
			if (maxPressure > 0f)
			{
				result = maxPressure;
			}
			else
			{
				result = 0f;
			}
		}
		
		if (Rpm > MaxRpm)
		{
			result = TurboPsi;
			if (result < 0f)
			{
				result = 0f;
			}
		}

		if (Rpm < 0)
		{
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// Rebuilds Wheels from IRDSCarControllInput.Wheels: 0 keeps FR/FL, 1 keeps RR/RL, 2 keeps
	/// both; with the component missing or any other pos it returns "Not Asigned!" and leaves
	/// Wheels unchanged.
	/// </summary>
	public string SetDrivetrain(int pos)
	{
		string result = "Not Asigned!";
		int rearCount = 0;
		int frontCount = 0;
		IRDSCarControllInput carInput = GetComponent<IRDSCarControllInput>();
		if (!carInput)
		{
			return result;
		}
        foreach(IRDSWheel ws in carInput.Wheels)
        {
            if (ws.WheelPosition == "FR" || ws.WheelPosition == "FL")
            {
                frontCount++;
            }
            if (ws.WheelPosition == "RR" || ws.WheelPosition == "RL")
            {
                rearCount++;
            }
        }

        switch (pos)
		{
            case 0:
                Wheels = new IRDSWheel[frontCount];
                result = "FWD";
                break;
        
            case 1:
                Wheels = new IRDSWheel[rearCount];
                result = "RWD";
                break;
       
            case 2:
                Wheels = new IRDSWheel[rearCount + frontCount];
                result = "AWD/4x4";
                break;
		}
        int index = 0;
        foreach (IRDSWheel ws in carInput.Wheels)
        {
            switch (pos)
            {
                case 0:
                    if (ws.WheelPosition != "FR" && ws.WheelPosition != "FL")
                    {
                        continue;
                    }
                    Wheels[index]=ws;
                    index++;
                    continue;
                case 1:
                    if (ws.WheelPosition != "RR" && ws.WheelPosition != "RL")
                    {
                        continue;
                    }
                    Wheels[index] = ws;
                    index++;
                    continue;
                case 2:
                    // Case 2 leaves the switch and reaches the shared assignment below; cases 0
                    // and 1 assign and continue.
                    break;
                default:
                    continue;
            }
            Wheels[index] = ws;
            index++;

        }
        return result;
    }
    /// <summary>
    /// Label comes from the current Wheels' position strings, e.g. two rear wheels only gives RWD;
    /// an empty array gives "Not Asigned!".
    /// </summary>
    public string GetDrivetrain()
    {
        int rearCount = 0;
        int frontCount = 0;
        foreach (IRDSWheel wheel in Wheels)
        {
            if (wheel.WheelPosition == "FR" || wheel.WheelPosition == "FL")
            {
                frontCount++;
            }
            if (wheel.WheelPosition == "RR" || wheel.WheelPosition == "RL")
            {
                rearCount++;
            }
        }
        if (frontCount > 0 && rearCount == 0)
        {
            return "FWD";
        }
        if (frontCount == 0 & rearCount > 0)
        {
            return "RWD";
        }
        if (frontCount > 0 && rearCount > 0)
        {
            return "AWD/4x4";
        }
        return "Not Asigned!";
    }

    /// <summary>
    /// Zeroes engine speed as well, so the next step does not restore Rpm from it; with a fuel tank
    /// FixedUpdate then treats the engine as stalled and clears engineStarted.
    /// </summary>
    public void TurnOff()
    {
        Rpm = 0;
        engineAngularVelocity = (Rpm / 9.549296f);//9.549296 -> constant for converting rad/s to rpm

    }
}
