using UnityEngine;
using Xunit;

// Job 13: the drivetrain of the player's car in the example's race, driven with the keyboard in the first gear of the
// menu's manual gearbox.
public class DrivetrainTests
{
    [Fact]
    public void UnderFullThrottleTheTorqueFollowsTheCurveTheRevLimiterHoldsTheRevsAndFuelIsBurnt()
    {
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiCars = 0, aiDemo = false });
        // Keyboard control with manual shifting keeps the car in gear 2, the first gear, for the
        // whole run.
        RaceScene.LevelLoad.controlDigital = true;
        RaceScene.LevelLoad.automaticGearShifting = false;
        Host.Play();
        IRDSDrivetrain drivetrain = RaceScene.Manager.OpponentsVar[0].GetComponent<IRDSDrivetrain>();
        while (!IRDSStatistics.GetCanRace())
            Host.Frame();
        float fuel = drivetrain.fuelTankBody.mass, peak = drivetrain.TorqueRpm;
        // Torque is sampled at 80 % of TorqueRpm, at TorqueRpm, and halfway to MaxRpm. For
        // example, 4000 and 6000 give 3200, 4000 and 5000.
        float[] revs = { peak * 0.8f, peak, (peak + drivetrain.MaxRpm) / 2 }, torque = new float[3];

        Input.SetKey(KeyCode.UpArrow, true);
        // 250 frames, 5 s at 50 frames per second.
        for (int i = 0; i < 5 * 50; i++)
        {
            // The revs are read before the frame and the torque after it. Each sample is kept
            // once, from the first crossing at full throttle.
            float rpm = drivetrain.Rpm;
            Host.Frame();
            for (int k = 0; k < revs.Length; k++)
                if (torque[k] == 0 && rpm >= revs[k] && drivetrain.throttleInput == 1)
                    torque[k] = drivetrain.engineTorque;
        }
        //what the engine gives (less the road's reaction on the wheels) rises to MaxTorque at TorqueRpm and falls after it
        Assert.InRange(torque[1], 0.95f * drivetrain.MaxTorque, drivetrain.MaxTorque);
        Assert.True(torque[0] > 0 && torque[0] < torque[1] && torque[2] < torque[1]);
        //at the limiter the torque stays cut till the revs sink to it, then comes back for a frame: the revs bounce
        //some 4 % over, and the wheels, kicked past the limiter, bring them down to it again only some 5 s later
        for (int i = 0; i < 6 * 50 && drivetrain.engineTorque <= 0; i++)
            Host.Frame();
        for (int i = 0; i < 50; i++)
        {
            Host.Frame();
            Assert.InRange(drivetrain.Rpm, 0.97f * drivetrain.revLimiterRPM, 1.01f * drivetrain.revLimiterRPM);
        }
        Assert.Equal(2, drivetrain.currentGear);
        Assert.Equal(1, drivetrain.throttleInput);
        Assert.True(drivetrain.fuelTankBody.mass < fuel);
    }

    [Fact]
    public void TheFuelTankBodyIsTakenFromItsTransformAndACarWithoutATankStillSetsUp()
    {
        //the tank's transform is set but not its body: the body is taken from the tank, whose fuel the engine burns
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiCars = 0 });
        GameObject prefab = (GameObject)Resources.Load("Cars/Coupe");
        // Without the body, the drivetrain must take it from FuelTankTransform.
        prefab.GetComponent<IRDSDrivetrain>().fuelTankBody = null;
        Host.Play();
        IRDSDrivetrain drivetrain = RaceScene.Manager.OpponentsVar[0].GetComponent<IRDSDrivetrain>();
        Rigidbody tank = drivetrain.transform.Find("FuelTank").GetComponent<Rigidbody>();
        Assert.Same(tank, drivetrain.fuelTankBody);
        float fuel = tank.mass;
        while (!IRDSStatistics.GetCanRace())
            Host.Frame();
        Host.RunSeconds(1);
        Assert.True(tank.mass < fuel);

        //no tank at all: the drivetrain still works out its gears' top speeds
        RaceScene.Build(new RaceScene.Options { aiCars = 0 });
        prefab = (GameObject)Resources.Load("Cars/Coupe");
        // Transform and body are both cleared and the child is renamed, so no child named FuelTank
        // is left.
        prefab.GetComponent<IRDSDrivetrain>().FuelTankTransform = null;
        prefab.GetComponent<IRDSDrivetrain>().fuelTankBody = null;
        prefab.transform.Find("FuelTank").name = "Ballast";
        Host.Play();
        Host.RunFrames(10);
        drivetrain = RaceScene.Manager.OpponentsVar[0].GetComponent<IRDSDrivetrain>();
        // Index 2 is the first gear, so its top speed must still have been worked out.
        Assert.True(drivetrain.gearSpeed[2] > 0);
    }
}
