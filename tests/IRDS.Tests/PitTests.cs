/*
 * Runs the example race with AI drivers until a chosen car has been through the pit lane, reading
 * the car's navigation, inputs, fuel tank body and box waypoint each frame. Each test first lowers
 * one resource below the driver's own threshold. Then, frame by frame, it records when the car
 * enters the lane, how fast it goes there, where and how long it stands still, what it carries
 * when it is marked served, and where it leaves. Those records are asserted against the pit speed
 * limit and the box.
 */
using UnityEngine;
using Xunit;

// Job 8: pit stops in the example's race, the cars driven by their AI.
public class PitTests
{
    [Fact]
    public void ACarLowOnFuelStopsAtItsBoxAndRejoinsTheRacingLine()
    {
        RaceScene.Build(new RaceScene.Options());
        Random.InitState(7);//a draw in which the two reach the lane with other cars close by
        Host.Play();
        Host.Frame();
        IRDSCarControllerAI car = RaceScene.Manager.OpponentsVar[0], other = RaceScene.Manager.OpponentsVar[1];
        IRDSNavigateTWaypoints nav = car.GetNavigateTWaypoints();
        IRDSCarControllInput input = car.GetCarInputs();
        Rigidbody tank = car.GetComponent<IRDSDrivetrain>().fuelTankBody, otherTank = other.GetComponent<IRDSDrivetrain>().fuelTankBody;
        other.myPitNumber = RaceScene.FirstPitBox;//the other car, low on fuel too and first into the lane, stops short of this one's box
        car.myPitNumber = RaceScene.FirstPitBox + 1;
        Transform box = IRDSWPManager.pitWaypoints[car.GetMyPit()];
        float fullTank = tank.mass;
        // Both tanks are filled to half the fraction at which the driver wants fuel, so both cars
        // need to stop.
        tank.mass = otherTank.mass = fullTank * car.fuelLoadPercentage * 0.5f;
        // Pinning these three values lets the entry and rejoin asserts below compare waypoint
        // indices to them: 72 for the entry, 14 for the rejoin.
        Assert.Equal(new[] { 72, 14, 12 }, new[] { RaceScene.WaypointManager.segmentTotal, RaceScene.WaypointManager.maxSpeedLimit, RaceScene.WaypointManager.minSpeedLimit });

        bool asked = false;
        int entry = -1, rejoin = -1, lapAtEntry = 0;
        float laneTopSpeed = 0, stopFromBox = float.NaN, stopTime = 0, fuelOnLeaving = 0, otherFuelOnLeaving = 0;
        bool apart = true;
        // The loop is bounded at 90 * 50 frames and ends as soon as the car leaves the lane. The
        // was- flags are read before Host.Frame, so each change is caught in the frame it happens.
        for (int frame = 0; frame < 90 * 50 && rejoin < 0; frame++)
        {
            bool wasOnPits = nav.onPits, wasServed = car.alreadyPit, otherWasServed = other.alreadyPit;
            Host.Frame();
            foreach (IRDSCarControllerAI pitting in new[] { car, other })//in the lane, it touches no car: in the lane or on the track beside its entry
                foreach (IRDSCarControllerAI any in RaceScene.Manager.OpponentsVar)
                    if (any != pitting && pitting.GetNavigateTWaypoints().onPits)
                        apart &= !RacingTests.Overlap(pitting, any);
            if (!otherWasServed && other.alreadyPit)
                otherFuelOnLeaving = otherTank.mass;
            asked |= input.GetGoPits();
            if (!wasOnPits && nav.onPits)
            {
                entry = nav.CurrentWaypoint;
                lapAtEntry = car.GetLap();
            }
            if (nav.onPits)
                laneTopSpeed = Mathf.Max(laneTopSpeed, input.GetCarSpeed());
            // Each frame the car is under 0.05 m/s in the lane adds one fixed step to the standing
            // time. The distance along the box's forward axis is retaken each such frame, so the
            // last value is where the car stood.
            if (nav.onPits && input.GetCarSpeed() < 0.05f)
            {
                stopFromBox = box.InverseTransformPoint(car.GetCenter().position).z;
                stopTime += Time.fixedDeltaTime;
            }
            // The tank mass is read in the frame alreadyPit turns true, so it is the fuel given by
            // the service; the full tank is expected.
            if (!wasServed && car.alreadyPit)
                fuelOnLeaving = tank.mass;
            if (wasOnPits && !nav.onPits)
                rejoin = nav.CurrentWaypoint;
        }
        Assert.True(asked);
        Assert.Equal(RaceScene.WaypointManager.segmentTotal, entry);
        Assert.True(laneTopSpeed <= IRDSWPManager.GetPitMaxSpeed(), "lane top speed " + laneTopSpeed);
        Assert.True(Mathf.Abs(stopFromBox) < 1.5f && stopTime >= 2, "stopped " + stopFromBox + " m from the box for " + stopTime + " s");
        Assert.Equal(fullTank, fuelOnLeaving);
        Assert.Equal(fullTank, otherFuelOnLeaving);
        Assert.True(apart, "in the pit lane they touched no car");
        Assert.Equal(RaceScene.WaypointManager.maxSpeedLimit, rejoin);
        Assert.False(input.GetGoPits());

        //on the racing line again, and the lap crossed in the pit lane counted once
        Host.RunSeconds(1);
        // RelativeWaypointPositionPrevious.x is the car's sideways offset from its line, which
        // must stay within half the track width a second after rejoining.
        Assert.True(input.GetOnTrack() && Mathf.Abs(nav.RelativeWaypointPositionPrevious.x) < RaceScene.HalfWidth, "off the line by " + nav.RelativeWaypointPositionPrevious.x);
        Host.RunSeconds(5);
        // Five seconds later the car must be more than two waypoints past where it rejoined, so it
        // is driving on rather than standing.
        Assert.True(nav.NextWaypoint > rejoin + 2);
        Assert.Equal(lapAtEntry + 1, car.GetLap());
    }

    [Fact]
    public void ACarWithAWornTyreStopsAtItsBoxAndLeavesWithTheTyresGripBack()
    {
        RaceScene.Build(new RaceScene.Options { aiCars = 1 });
        Random.InitState(1);
        Host.Play();
        Host.Frame();
        IRDSCarControllerAI car = RaceScene.Manager.OpponentsVar.Find(ai => ai.driverName == RaceScene.DriverNames[0]);
        IRDSNavigateTWaypoints nav = car.GetNavigateTWaypoints();
        IRDSWheel wheel = car.GetCarInputs().GetIRDSWheels()[2];
        float grip = wheel.TireBCoefficients[2];
        wheel.WearEnabled = true;//worn past its warm-up, and below the driver's setting
        // The grip read at index 2 before wearing is what the service must restore. Halving the
        // driver's tyre change fraction puts the coefficient well under it; for example, 0.6 gives
        // 0.3 of the initial stiffness.
        wheel.AccumulatedWear = wheel.InitialBStiffness;
        wheel.TireBCoefficients[2] = wheel.InitialBStiffness * car.tyreChangePercentage * 0.5f;
        Transform box = IRDSWPManager.pitWaypoints[car.GetMyPit()];

        float stopFromBox = float.NaN, stopTime = 0, gripOnLeaving = 0;
        bool served = false;
        // The loop stops once the car has been served and has left the lane, or after 90 * 50
        // frames.
        for (int frame = 0; frame < 90 * 50 && !(served && !nav.onPits); frame++)
        {
            bool wasServed = car.alreadyPit;
            Host.Frame();
            if (nav.onPits && car.GetCarInputs().GetCarSpeed() < 1)//held at its box: the service time runs from under 1 m/s
            {
                stopFromBox = box.InverseTransformPoint(car.GetCenter().position).z;
                stopTime += Time.fixedDeltaTime;
            }
            if (!wasServed && car.alreadyPit)
            {
                served = true;
                gripOnLeaving = wheel.TireBCoefficients[2];
            }
        }
        Assert.True(served && !nav.onPits, "served and out of the lane");
        Assert.True(Mathf.Abs(stopFromBox) < 1.5f && stopTime >= 3, "stopped " + stopFromBox + " m from the box for " + stopTime + " s");
        // The equality is exact: the service is expected to put back the very coefficient read
        // before the tyre was worn.
        Assert.Equal(grip, gripOnLeaving);
    }
}
