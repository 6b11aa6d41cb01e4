/*
 * Drives the player's car through keyboard keys, analogue axes and screen touches, and checks what
 * IRDSPlayerControls turns them into. StartRace clears Input, builds a race with the AI demo off,
 * applies the digital flag and an optional control assignment to the menu, seeds the random draw,
 * plays one frame and returns the player's car inputs. State gives the controls' ramped throttle,
 * brake and steer. The asserts compare those values, after a counted number of frames, with the
 * ramp times, the dead zone and the swipe length.
 */
using UnityEngine;
using Xunit;

// Job 11: the player's input (IRDSPlayerControls) in the example's race with the player racing (AI demo off), set
// up by the menu's control choices and assignments, driven through the stand-in's Input.
public class PlayerControlsTests
{
    static IRDSCarControllInput StartRace(int aiCars, bool digital, IRDSControlAsigment assignment)
    {
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiDemo = false, aiCars = aiCars });
        RaceScene.LevelLoad.controlDigital = digital;
        if (assignment != null)
            RaceScene.LevelLoad.controlAsigments = assignment;
        Random.InitState(1);
        Host.Play();
        Host.Frame();
        return RaceScene.Manager.OpponentsVar[0].GetCarInputs();
    }

    static IRDSPlayerControls.CarInputState State(IRDSCarControllInput car)
    {
        return car.GetComponent<IRDSPlayerControls>().InputState;
    }

    [Fact]
    public void HoldingTheThrottleKeyDrivesThePlayersCarOffTheGridAfterTheCountdownAndTheSteeringKeysTurnIt()
    {
        IRDSCarControllInput car = StartRace(3, true, null);//the menu's digital control: the keyboard
        // The keyboard only moves the car once the countdown ends, so the test waits up to 300
        // frames for it.
        for (int i = 0; i < 300 && !IRDSStatistics.GetCanRace(); i++)
            Host.Frame();
        Assert.True(IRDSStatistics.GetCanRace());
        Vector3 grid = car.transform.position, heading = car.transform.forward;
        float dt = Time.deltaTime;

        Input.SetKey(KeyCode.UpArrow, true);
        Host.RunFrames(10);
        Assert.Equal(10 * dt / 1f, State(car).Throttle(), 3);//ThrottleTime 1 s
        Host.RunSeconds(2);
        Assert.Equal(1, car.inputTorque);
        Assert.True(Vector3.Dot(car.transform.position - grid, heading) > 10);
        Assert.True(car.GetCarSpeed() > 8);

        Input.SetKey(KeyCode.LeftArrow, true);
        Host.RunFrames(5);
        float steer = State(car).Steer();
        // After 5 frames the steer is negative and no larger in size than 5 * dt / 1.2, with 0.01
        // to spare.
        Assert.True(steer < 0 && steer > -5 * dt / 1.2f - 0.01f);//no faster than SteerTime 1.2 s
        Host.RunSeconds(1);
        Assert.True(Vector3.Angle(heading, car.transform.forward) > 10);
        Assert.True(Vector3.Cross(heading, car.transform.forward).y < 0);//to the left

        Input.Clear();
        Input.SetKey(KeyCode.DownArrow, true);
        float speed = car.GetCarSpeed();
        Host.RunFrames(10);
        // Releasing the throttle ramps it down from 1: after 10 frames it is 1 - 10 * dt / 0.5,
        // which is 0.6 with a 0.02 s frame.
        Assert.Equal(1 - 10 * dt / 0.5f, State(car).Throttle(), 3);//ThrottleReleaseTime 0.5 s
        Assert.True(State(car).Brake() > 0);
        Host.RunFrames(40);
        Assert.True(car.GetCarSpeed() < speed - 3);
    }

    [Fact]
    public void TheMenusAnalogueAssignmentReachesTheCarWithRawInputAndDeadZone()
    {
        IRDSControlAsigment assignment = new IRDSControlAsigment { controlType = IRDSPlayerControls.ControlType.Analogue, steeringAxis = "Wheel", throttleAxis = "Gas", brakeAxis = "Pedal" };
        foreach (IRDSPlayerControls.IRDSAnalogueRawInputs raw in new[] { assignment.steerRawInput, assignment.throttleRawInput })
        {
            raw.analogRawInputs = true;
            raw.deadZone = 0.1f;
            raw.LowPassKernelWidthInSeconds = raw.updateInterval;//no smoothing
        }
        IRDSCarControllInput car = StartRace(0, false, assignment);
        Assert.Equal("Wheel", car.GetComponent<IRDSPlayerControls>().steeringAxis);
        // Holding the brake pedal at its released end keeps the brake at 0 for the whole test.
        Input.SetAxis("Pedal", -1);//pedals read -1 released, 1 pressed

        Input.SetAxis("Wheel", 0.05f);
        Input.SetAxis("Gas", -0.9f);
        Host.RunFrames(2);
        // 0.05 is under the 0.1 dead zone. The gas axis at -0.9 maps to (-0.9 + 1) / 2 = 0.05 of
        // the pedal, which is also inside it.
        Assert.Equal(0, car.steerInput);//inside the dead zone
        Assert.Equal(0, State(car).Throttle());

        Input.SetAxis("Wheel", -0.6f);
        Input.SetAxis("Gas", 0.5f);
        Host.Frame();
        // Past the dead zone the input is rescaled over what is left. Steer -0.6 gives -(0.6 -
        // 0.1) / 0.9. Gas 0.5 gives pedal 0.75, so (0.75 - 0.1) / 0.9 = 0.65 / 0.9.
        Assert.Equal(-0.5f / 0.9f, car.steerInput, 4);//at once, past the dead zone
        Assert.Equal(0.65f / 0.9f, State(car).Throttle(), 4);
        Assert.Equal(0, State(car).Brake());

        Input.SetButton("Nitro", true);//held: nitro for as long as it is
        Host.RunFrames(3);
        Assert.True(car.activateNitro);
    }

    [Fact]
    public void MobileButtonsAndTouchSteeringDriveTheCar()
    {
        IRDSPlayerControls.IRDSMobileControlers layout = new IRDSPlayerControls.IRDSMobileControlers
        {
            mobileType = IRDSPlayerControls.MobileType.TouchSteering,
            accelIcon = new Texture2D(50, 50), accelPos = new Vector2(0.85f, 0.8f),//from the top left, in screens
            touchSteering = new Texture2D(50, 50), touchSteeringSectorSize = new Vector2(0.5f, 0.5f), touchSteeringLength = 100
        };
        IRDSControlAsigment assignment = new IRDSControlAsigment { controlType = IRDSPlayerControls.ControlType.Mobile };
        assignment.mobileControls.Add(layout);
        IRDSCarControllInput car = StartRace(0, false, assignment);
        // The layout's fractions are measured from the top left and touches from the bottom left,
        // so 0.8 down becomes 0.2 up. Half the 50 pixel icon is then added on each axis.
        Vector2 accel = new Vector2(0.85f * Screen.width + 25, 0.2f * Screen.height + 25);//touches from the bottom left, in pixels

        Input.SetTouches(new Touch(accel, TouchPhase.Began), new Touch(new Vector2(200, 600), TouchPhase.Began));
        Host.Frame();
        // The second touch began at x 200 and now sits 50 px to the right, half the 100 px
        // steering length.
        Input.SetTouches(new Touch(accel, TouchPhase.Stationary), new Touch(new Vector2(250, 600), TouchPhase.Moved));
        Host.RunFrames(9);
        Assert.Equal(10 * Time.deltaTime / 1f, State(car).Throttle(), 3);//ramped by ThrottleTime
        Host.RunFrames(40);
        Assert.Equal(0.5f, car.steerInput, 3);//50 px of a 100 px swipe, reached by SteerTime

        // Lifting every touch must drop steer and throttle to 0 within one frame, with no release
        // ramp.
        Input.SetTouches();
        Host.Frame();
        Assert.Equal(0, car.steerInput);
        Assert.Equal(0, State(car).Throttle());
    }
}
