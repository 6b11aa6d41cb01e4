/*
 * Tests the AI driving the example's car, alone on the track: steering back towards the line,
 * corner speeds, braking before the tight bend and sharing control with the player under auto
 * steering. StartRace rebuilds the scene, plays until the race may start and returns that one car.
 * Place then stages a single situation: it puts the car on a waypoint with a sideways offset and a
 * speed, and returns the inputs the AI computed two frames later.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 5: the AI driving the example's car, alone on the track.
public class AIDrivingTests
{
    static IRDSCarControllerAI StartRace(bool aiDemo)
    {
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiCars = 0, aiDemo = aiDemo });
        // Set on the level loader before Host.Play, so the race starts with keyboard controls and
        // auto steering.
        RaceScene.LevelLoad.controlAsigments.controlType = IRDSPlayerControls.ControlType.Keyboard;
        RaceScene.LevelLoad.autoSteering = true;
        Host.Play();
        // Inputs are read only once IRDSStatistics says the race may start.
        while (!IRDSStatistics.GetCanRace())
            Host.Frame();
        // With aiCars = 0 the example's car is the only entry.
        return RaceScene.Manager.OpponentsVar[0];
    }

    // Puts the car on waypoint index, offset metres to its right, moving along the line at speed, and plays a frame.
    static IRDSCarControllInput Place(IRDSCarControllerAI car, int index, float offset, float speed)
    {
        Transform waypoint = RaceScene.WaypointManager.waypointsSerialized[index];
        car.transform.position = waypoint.position + waypoint.right * offset + Vector3.up * 0.6f;
        car.transform.rotation = waypoint.rotation;
        car.GetComponent<Rigidbody>().velocity = waypoint.forward * speed;
        // Both indices are set so that after the move the AI aims at this waypoint, not at the one
        // it was heading for.
        car.GetNavigateTWaypoints().NextWaypoint = car.GetNavigateTWaypoints().CurrentWaypoint = index;
        // Two frames let the AI compute inputs from the new pose before they are read.
        Host.RunFrames(2);
        return car.GetCarInputs();
    }

    [Fact]
    public void ACarOffTheLineSteersBackTowardsIt()
    {
        IRDSCarControllerAI car = StartRace(true);
        float farRight = Place(car, 3, 3, 10).steerInput;
        float nearRight = Place(car, 3, 1, 10).steerInput;
        float left = Place(car, 3, -1, 10).steerInput;

        // Right of the line gives a negative steer, and more of it further out: 3 m right steers
        // harder left than 1 m right.
        Assert.True(farRight < nearRight && nearRight < 0);
        Assert.True(left > 0);

        //pushed 20 m off the track at 25 m/s, it comes back onto it and stays within its far limit
        Place(car, 3, 20, 25);
        float farLeft = 0;
        // 400 frames, eight seconds at 50 frames a second.
        for (int frame = 0; frame < 8 * 50; frame++)
        {
            Host.Frame();
            // farLeft starts at 0, so only an overshoot to the left of the line lowers it.
            farLeft = Mathf.Min(farLeft, car.GetNavigateTWaypoints().RelativeWaypointPositionPrevious.x);
        }
        Assert.True(farLeft > -RaceScene.HalfWidth, "past the far limit by " + (-farLeft - RaceScene.HalfWidth));
        Assert.True(car.GetCarInputs().GetOnTrack() && Mathf.Abs(car.GetNavigateTWaypoints().RelativeWaypointPositionPrevious.x) < RaceScene.HalfWidth, "back on the track");
    }

    [Fact]
    public void CornerSpeedFallsWithTheRadiusRisesWithBankingAndKeepsTheSpeedLimit()
    {
        IRDSCarControllerAI car = StartRace(true);
        List<Transform> waypoints = RaceScene.WaypointManager.waypointsSerialized;
        float[] flat = new float[waypoints.Count], banked = new float[waypoints.Count];
        // Only waypoint 5 is banked, with a value of 15; all the other entries stay 0.
        banked[5] = 15;

        float tight = car.GetMaxSpeed(5, RaceScene.TightRadius, ref waypoints, ref flat);
        Assert.True(tight < car.GetMaxSpeed(5, RaceScene.WideRadius, ref waypoints, ref flat));
        Assert.True(tight < car.GetMaxSpeed(5, RaceScene.TightRadius, ref waypoints, ref banked));
        waypoints[5].GetComponent<IRDSSpeedLimits>().SpeedLimitValue = 8;
        // The speed limit on waypoint 5 caps the wide-radius speed at exactly 8.
        Assert.Equal(8, car.GetMaxSpeed(5, RaceScene.WideRadius, ref waypoints, ref flat));
    }

    [Fact]
    public void ACarTooFastForTheTightBendBrakesAndOneWellBelowItAccelerates()
    {
        IRDSCarControllerAI car = StartRace(true);
        int beforeTightBend = 2 * RaceScene.StraightSegments + RaceScene.WideSegments - RaceScene.StartOffset - 3;//37 m before it
        car.GetCarInputs().tclEnable = false;//the AI's throttle, not what traction control makes of it

        IRDSCarControllInput slow = Place(car, beforeTightBend, 0, 5);
        // At 5 m/s the car is well below the bend's speed: full throttle and no brake.
        Assert.True(slow.brake == 0 && slow.inputTorque == 1);
        IRDSCarControllInput fast = Place(car, beforeTightBend, 0, 45);
        Assert.True(fast.brake > 0.5f && fast.inputTorque == 0);
    }

    [Fact]
    public void OnTheRaceLapTheCarHasBrakedToItsCornerSpeedWhenItReachesTheTightBend()
    {
        IRDSCarControllerAI car = StartRace(true);
        int bend = 40;
        // Searches forward from waypoint 40 for the first waypoint whose radius is within 1 m of
        // TightRadius, which is where the tight bend begins.
        while (RaceScene.WaypointManager.radius1[bend] > RaceScene.TightRadius + 1)
            bend++;
        while (car.GetNavigateTWaypoints().PreviousNextWaypoint != bend)
            Host.Frame();

        Assert.True(car.GetCarInputs().GetCarSpeed() < car.BB[bend] + 2 * car.fullAccelMargin);//it brakes over that band
    }

    [Fact]
    public void WithAutoSteeringOnlyThePlayersCarSteersByTheAIAndTakesThrottleFromTheKeys()
    {
        IRDSCarControllerAI car = StartRace(false);
        IRDSCarControllInput input = Place(car, 3, 3, 10);

        // Under auto steering the player's car sets auto2 alone.
        Assert.True(input.auto2 && !input.auto1 && !input.auto3);
        Assert.True(input.steerInput < 0);
        // No key is held, so the throttle stays at 0 although the AI steers.
        Assert.Equal(0, input.inputTorque);
        // After 20 frames with the up arrow held, the same inputs object shows throttle.
        Input.SetKey(KeyCode.UpArrow, true);
        Host.RunFrames(20);
        Assert.True(input.inputTorque > 0);
    }
}
