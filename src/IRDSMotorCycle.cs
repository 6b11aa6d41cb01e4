/*
 * Adds speed-dependent steering and lean handling to a two-wheeled Rigidbody vehicle. FixedUpdate
 * turns speed and roll into angular drag and roll torques. Update narrows the front wheel's
 * steering limit using the curSpeed that FixedUpdate stores.
 */
using UnityEngine;
using System;
public class IRDSMotorCycle : MonoBehaviour {

    float curSpeed;
    IRDSCarControllInput carInput;
    IRDSWheel wheelFront, wheelRear;
    IRDSCarVisuals carVisuals;
    float steerAngle;
    Rigidbody myRigidbody;

    public float maxSpeedSteerAngle = 150;
    public float maxSteerAngle = 30;
    public float minSteerAngle = 1;

    public float minLeanForceMultiplier = 5;
    public float maxLeamForceMultiplier = 35;

    public float maxLeanSpeed = 150;

    public float minStabilizerForceMultplier = 1;
    public float maxStabilizerForceMultplier = 2;

    void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();

        carInput = transform.root.GetComponent<IRDSCarControllInput>();
        carVisuals = transform.root.GetComponent<IRDSCarVisuals>();
        foreach (IRDSWheel wheel in carInput.GetIRDSWheels())
        {
            // Any wheel not marked front becomes wheelRear, so if there are several, the last one
            // wins.
            if (wheel.isFront)
            {
                wheelFront = wheel;
                steerAngle = wheelFront.GetMaxSteeringAngle();
            }
                
            else
                wheelRear = wheel;
        }
            
    }
	void FixedUpdate ()
    {
        // The thresholds 10 and 50 and maxLeanSpeed all compare against this scaled value.
        curSpeed = carInput.GetCarSpeed()*3.6f;
        bool frontWheelGrounded = wheelFront.GetOnGround();
        if (curSpeed > 50 && frontWheelGrounded == true)
        {
            myRigidbody.angularDrag = 8;
        }
        else if(curSpeed > 50 && frontWheelGrounded == false)
        {
            myRigidbody.angularDrag = 3;
        }
        if (frontWheelGrounded && wheelRear.GetOnGround())
        {
            // Signed roll in degrees about the forward axis; 0 is upright.
            float motorcycleBank = AngleSigned(Vector3.up, transform.up, transform.forward);
            if (motorcycleBank != 0)
            {
                // Lerp clamps its factor to 0..1, so from speed 50 up the stabilizer stays at its
                // minimum; at speed 25 with no steering it is 1.5.
                float stabilizer = Mathf.Lerp(minStabilizerForceMultplier,maxStabilizerForceMultplier,(1-(curSpeed/50))*(1-Math.Abs(carInput.GetSteerInput())));
                myRigidbody.AddRelativeTorque(Vector3.forward* myRigidbody.mass * stabilizer * (-motorcycleBank / 10));
                if (Math.Abs(motorcycleBank) < 45 && curSpeed > 10)
                {
                    // Bank 9 at speed 60 gives 0.8 - 0.5 = 0.3, so the multiplier is -14.
                    float forceMultiplier = Mathf.Lerp(-minLeanForceMultiplier,-maxLeamForceMultiplier,(1 -(Math.Abs(motorcycleBank) / (45)))-(1-((curSpeed+15)/maxLeanSpeed)));
                    myRigidbody.AddRelativeTorque(Vector3.forward * myRigidbody.mass * forceMultiplier * carInput.GetSteerInput());
                }

                // Replaces the speed-based drag set above; a bank of 30 gives 4.5.
                myRigidbody.angularDrag = Mathf.Lerp(1,8, (Mathf.Abs(motorcycleBank) / ((60))));
                return;
            }
            myRigidbody.angularDrag = Mathf.Lerp(1,8, (Mathf.Abs(motorcycleBank) / ((60))));
        }
        
    }
    void Update()
    {
        // Applies last frame's value before recomputing it; at speed 75 the next limit is 15.5.
        wheelFront.SetMaxSteeringAngle(steerAngle);
        carVisuals.SetVisualSteeringMaxAngle(steerAngle);
        steerAngle = Mathf.Lerp(minSteerAngle, maxSteerAngle, (1 - (curSpeed / maxSpeedSteerAngle)));
    }
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        return Mathf.Atan2(
            Vector3.Dot(n, Vector3.Cross(v1, v2)),
            Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }

}
