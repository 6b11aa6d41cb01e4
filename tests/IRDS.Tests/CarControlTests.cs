using System;
using UnityEngine;
using Xunit;

// Job 12: car control (IRDSCarControllInput) of the example's car, placed on the grid by the race start; with its AI
// and player controls off, the test holds the pedals itself.
public class CarControlTests
{
    // The example's race with the player's car alone on the grid; beforePlay may change the car prefab (its argument)
    // or the menu's choices first.
    internal static IRDSCarControllInput PlaceCar(Action<GameObject> beforePlay = null)
    {
        RaceScene.Build(new RaceScene.Options { aiCars = 0 });
        GameObject prefab = (GameObject)Resources.Load("Cars/Coupe");
        // Set on the prefab before Play, so the car spawned from it gets these tyres.
        foreach (IRDSWheel wheel in prefab.GetComponentsInChildren<IRDSWheel>())
            wheel.Grip = 1;//standard tyres: they spin and lock within these tests' few frames
        if (beforePlay != null)
            beforePlay(prefab);
        UnityEngine.Random.InitState(1);
        Host.Play();
        // One frame so the car is spawned and set up before its AI and controls are switched off.
        Host.Frame();
        IRDSCarControllerAI ai = RaceScene.Manager.OpponentsVar[0];
        // With AI and player controls off, only the test writes the pedals and steering.
        ai.enabled = false;
        IRDSPlayerControls controls = ai.GetComponent<IRDSPlayerControls>();
        controls.enabled = false;
        controls.isAISystemActive = false;//as its Start finds it with the AI off: the gearbox shifts from the first frame
        IRDSCarControllInput car = ai.GetComponent<IRDSCarControllInput>();
        // Clears whatever the first frame wrote.
        car.inputTorque = car.brake = car.steerInput = 0;
        return car;
    }

    // Sets the car moving at the given speed along (and across) its heading, its wheels rolling with it.
    internal static void Launch(IRDSCarControllInput car, float forward, float sideways = 0)
    {
        Rigidbody body = car.GetComponent<Rigidbody>();
        // Local x is sideways (positive to the right), z forward.
        body.velocity = car.transform.TransformDirection(new Vector3(sideways, 0, forward));
        body.angularVelocity = Vector3.zero;
        foreach (IRDSWheel wheel in car.Wheels)
            wheel.AngularVelocity = forward / wheel.Radius;
    }

    [Fact]
    public void TheCarSettlesStartsAndDrivesOffThroughTheGearsUnderTractionControl()
    {
        IRDSCarControllInput car = PlaceCar(prefab => RaceScene.LevelLoad.startEngineOnStart = false);
        IRDSDrivetrain drivetrain = car.GetDrivetrain();
        Rigidbody body = car.GetComponent<Rigidbody>();

        //the centre of mass is ahead of the middle, so the front wheels carry more; the box's inertia
        Assert.Equal(car.centerOfMassTransform.localPosition, body.centerOfMass);
        Assert.Equal(1, car.Wheels[0].MassFraction + car.Wheels[1].MassFraction + car.Wheels[2].MassFraction + car.Wheels[3].MassFraction, 3);
        Assert.True(car.Wheels[0].MassFraction > car.Wheels[2].MassFraction);
        Vector3 size = car.carSize.size;
        // A solid box about its vertical axis: mass/12 × (width² + length²); 1200 kg over 2 m by
        // 4.5 m gives 100 × 24.25 = 2425.
        Assert.Equal(body.mass / 12 * (size.x * size.x + size.z * size.z), body.inertiaTensor.y, 1);

        //the engine is off and its clutch open: it stays at rest until started
        Host.RunFrames(20);
        Assert.Equal(0, drivetrain.Rpm);
        car.startEngine = true;
        for (int i = 0; i < 100 && !drivetrain.engineStarted; i++)
            Host.Frame();
        Assert.True(drivetrain.engineStarted);
        Host.RunFrames(10);
        foreach (IRDSWheel wheel in car.Wheels)
            Assert.InRange(wheel.Compression, 0.05f, 0.95f);
        float idle = drivetrain.Rpm;
        Assert.Equal(drivetrain.MinRpm, idle, 0);

        car.inputTorque = 1;
        Host.RunFrames(10);
        Assert.True(drivetrain.Rpm > idle + 1000);
        bool tractionCut = false;
        for (int i = 0; i < 60 && !tractionCut; i++)
        {
            Host.Frame();
            tractionCut |= car.tclTriggered && car.GetThrottleInput() < 1;
        }
        Assert.True(tractionCut);
        // Gear indices: 0 reverse, 1 neutral, 2 first, 3 second.
        Assert.Equal(2, drivetrain.currentGear);

        //near the end of first gear: the gearbox shifts up through neutral with the clutch open
        Launch(car, 18);
        bool clutchOpenInShift = false;
        for (int i = 0; i < 50 && drivetrain.currentGear != 3; i++)
        {
            Host.Frame();
            // Gear 1 is neutral: the shift passes through it with the clutch below 0.3.
            clutchOpenInShift |= drivetrain.currentGear == 1 && drivetrain.clutchInput < 0.3f;
        }
        Assert.Equal(3, drivetrain.currentGear);
        Assert.True(clutchOpenInShift);

        car.inputTorque = 0;
        car.brake = 1;
        bool shiftedDown = false;
        // Brakes until below 0.5 m/s, for at most 150 frames.
        for (int i = 0; i < 150 && car.GetCarSpeed() > 0.5f; i++)
        {
            Host.Frame();
            shiftedDown |= drivetrain.currentGear == 2;
        }
        Assert.True(shiftedDown);
        Host.Frame();
        Assert.Equal(0, drivetrain.currentGear);//stopped with the brake held: reverse is engaged
    }

    [Fact]
    public void AssistsReleaseALockingBrakeBrakeARearWheelInASlideAndLimitTheTopSpeed()
    {
        IRDSCarControllInput car = PlaceCar();
        IRDSDrivetrain drivetrain = car.GetDrivetrain();
        IRDSWheel[] wheels = car.Wheels;//FL, FR, RL, RR
        Host.RunFrames(30);

        //sliding to the right: ESC brakes the right rear wheel and steer help steers into the slide
        Launch(car, 15, 3);
        Host.Frame();
        Assert.True(car.escTriggered);
        Assert.True(wheels[3].BrakeFactor > 0);
        // Left rear untouched: only the wheel on the slide's side brakes.
        Assert.Equal(0, wheels[2].BrakeFactor);
        Assert.True(wheels[0].AccumulatedSteer > 0);

        car.isTopSpeedLimited = true;
        car.topSpeedLimit = 10;
        car.inputTorque = 1;
        Host.Frame();
        // At about 15 m/s the car is already past the limit, so full pedal gives no throttle.
        Assert.Equal(0, car.GetThrottleInput());
        car.isTopSpeedLimited = false;
        car.inputTorque = 0;

        //braking hard: ABS lets the front wheels turn; without it they lock
        drivetrain.currentGear = drivetrain.gearWanted = 4;
        Launch(car, 20);
        car.brake = 1;
        bool released = false;
        for (int i = 0; i < 15; i++)
        {
            Host.Frame();
            released |= car.absTriggered && car.GetBrakeInput() == 0;
        }
        Assert.True(released);
        // The front wheels still turn, above 10 rad/s.
        Assert.True(wheels[0].AngularVelocity > 10 && wheels[1].AngularVelocity > 10);
        //a driven wheel turning past the road as the brake goes on: ABS lets go till the road brings it back, then brakes
        Launch(car, 20);
        // The left rear turns 20% faster than the road.
        wheels[2].AngularVelocity *= 1.2f;
        Host.RunFrames(15);
        // It lost at least 1.5 m/s in 15 frames, so braking resumed.
        Assert.True(car.GetCarSpeed() < 20 - 1.5f);
        car.absEnable = false;
        Host.RunFrames(15);
        // Without ABS the front wheels stop turning altogether.
        Assert.Equal(0, wheels[0].AngularVelocity);
        Assert.Equal(0, wheels[1].AngularVelocity);
    }
}
