using UnityEngine;
using Xunit;

// Job 13: the drivetrain of the example's car, placed on the grid by the race start.
public class DrivetrainTests
{
    static IRDSDrivetrain PlaceCar()
    {
        RaceScene.Build(new RaceScene.Options { aiCars = 0 });
        Host.Play();
        Host.RunFrames(5);
        return RaceScene.Manager.OpponentsVar[0].GetComponent<IRDSDrivetrain>();
    }

    static float TorqueAt(IRDSDrivetrain drivetrain, float rpm)
    {
        drivetrain.Rpm = rpm;
        return drivetrain.CalcEngineTorque();
    }

    [Fact]
    public void EngineTorqueRisesToMaxTorqueAtTorqueRpmAndFallsAfter()
    {
        IRDSDrivetrain drivetrain = PlaceCar();
        drivetrain.useNitro = false;
        float peak = drivetrain.TorqueRpm;

        Assert.True(TorqueAt(drivetrain, peak * 0.5f) < TorqueAt(drivetrain, peak * 0.9f));
        Assert.Equal(drivetrain.MaxTorque, TorqueAt(drivetrain, peak), 1);
        Assert.True(TorqueAt(drivetrain, (peak + drivetrain.MaxRpm) / 2) < drivetrain.MaxTorque);
        Assert.Equal(0, TorqueAt(drivetrain, drivetrain.revLimiterRPM + 100));
    }

    [Fact]
    public void ShiftingUpGoesThroughNeutralToTheWantedGear()
    {
        IRDSDrivetrain drivetrain = PlaceCar();
        drivetrain.Automatic = false;
        drivetrain.currentGear = drivetrain.gearWanted = 2;
        drivetrain.lastTimeShifted = -10;

        drivetrain.ShiftUp();
        Host.Frame();

        Assert.Equal(3, drivetrain.gearWanted);
        Assert.Equal(1, drivetrain.currentGear);
        Host.RunSeconds(drivetrain.ShiftSpeed + 0.1f);
        Assert.Equal(3, drivetrain.currentGear);
    }
}
