using UnityEngine;
using Xunit;

// Job 14: the wheels and tyres (IRDSWheel) of the example's car on the track.
public class WheelTests
{
    [Fact]
    public void TyreForceRisesWithSlipToThePeakGrowsWithLoadAndOpposesTheSlip()
    {
        IRDSCarControllInput car = CarControlTests.PlaceCar();
        IRDSWheel[] wheels = car.Wheels;//FL, FR, RL, RR
        Host.RunFrames(30);

        //the Pacejka curves at the reference load: up to the peak near the slip maxima, down after it, odd in the slip
        IRDSWheel wheel = wheels[0];
        Assert.True(wheel.CalcLongitudinalForce(0.02f) < wheel.CalcLongitudinalForce(0.05f));
        Assert.True(wheel.CalcLongitudinalForce(0.05f) < wheel.CalcLongitudinalForce(0.08f));
        Assert.True(wheel.CalcLongitudinalForce(0.08f) > wheel.CalcLongitudinalForce(0.2f));
        // The curve is odd in the slip, so mirroring the slip must mirror the force exactly.
        Assert.Equal(-wheel.CalcLongitudinalForce(0.05f), wheel.CalcLongitudinalForce(-0.05f));
        Assert.True(wheel.CalcLateralForce(0.02f, 0) < wheel.CalcLateralForce(0.06f, 0));
        Assert.True(wheel.CalcLateralForce(0.06f, 0) > wheel.CalcLateralForce(0.2f, 0));

        //brakes lock the front wheels, the handbrake the rear: each tyre pulls back in proportion to its load
        car.absEnable = false;
        CarControlTests.Launch(car, 20);
        car.brake = 1;
        car.handBrakeInput = 1;
        Host.RunFrames(15);
        float ratio = 0;
        foreach (IRDSWheel w in wheels)
        {
            Assert.Equal(0, w.AngularVelocity);
            // Dividing by radius and frame time turns roadforce into a force comparable with the
            // normal load; it must be negative, pulling back.
            float force = w.roadforce / (w.Radius * Time.deltaTime);
            Assert.True(force < 0);
            // The first wheel sets the reference ratio; zero can serve as "unset" because the
            // force was just asserted negative.
            if (ratio == 0)
                ratio = force / w.GetNormalForce();
            // Every wheel must match that force-to-load ratio to one decimal place.
            Assert.Equal(ratio, force / w.GetNormalForce(), 1);
        }
        Assert.Equal(0, wheels[2].TyreTemp);//wear is off
        Assert.True(car.GetCarSpeed() < 18);

        //on a surface without friction a new mass fraction works the slip maxima out again, and that ends
        wheel.materialFriction = 0;
        // Running on a task with a ten-second wait makes the test fail instead of hanging if
        // working out the slip maxima never ends at zero friction.
        Assert.True(System.Threading.Tasks.Task.Run(() => wheel.SetMassFraction(wheel.MassFraction)).Wait(10000));
    }

    [Fact]
    public void WithWearEnabledASlidingTyreWarmsUpToFullGripThenWears()
    {
        IRDSCarControllInput car = CarControlTests.PlaceCar(prefab =>
        {
            foreach (IRDSWheel w in prefab.GetComponent<IRDSCarControllInput>().Wheels)
            {
                w.WearEnabled = true;
                w.TyreHardness = 1;
            }
        });
        IRDSWheel rear = car.Wheels[2], front = car.Wheels[0];
        float stiffness = rear.InitialBStiffness;
        // A cold tyre starts at 90 % of the initial B stiffness.
        Assert.Equal(stiffness * 0.9f, rear.TireBCoefficients[2], 1);//a cold tyre
        Host.RunFrames(20);

        //the handbrake locks the rear wheels: they slide, warm up and then wear; the rolling front wheels stay cool
        CarControlTests.Launch(car, 20);
        car.handBrakeInput = 1;
        float warmest = 0;
        for (int i = 0; i < 40; i++)
        {
            Host.Frame();
            warmest = Mathf.Max(warmest, rear.TireBCoefficients[2]);
        }
        Assert.Equal(1, rear.TyreTemp);
        Assert.True(warmest > stiffness * 0.98f);
        // Falling more than 50 below the warmest value shows wear after the warm-up.
        Assert.True(rear.TireBCoefficients[2] < warmest - 50);
        Assert.True(rear.TireACoefficients[2] < rear.originala2);
        Assert.True(front.TyreTemp < 0.2f);
    }

    [Fact]
    public void MacPhersonAndWishboneSuspensionsMoveTheTyreUpAndOutAsTheyCompress()
    {
        IRDSCarControllInput car = CarControlTests.PlaceCar(prefab =>
        {
            foreach (IRDSWheel w in prefab.GetComponent<IRDSCarControllInput>().Wheels)
            {
                Vector3 p = w.transform.localPosition;
                float side = Mathf.Sign(p.x);
                if (p.z > 0)
                {
                    w.suspensionType = IRDSWheel.SuspensionType.MacPherson;
                    w.macPhersonSuspension.hinge = new Vector3(0.3f * side, 0.3f, p.z);
                    w.macPhersonSuspension.end = new Vector3(0.75f * side, 0.3f, p.z);
                    w.macPhersonSuspension.top = new Vector3(0.65f * side, 0.9f, p.z);
                }
                else
                {
                    w.suspensionType = IRDSWheel.SuspensionType.Double_Whishbone;
                    w.wishBoneSuspension.lo_ch0 = new Vector3(0.3f * side, 0.3f, p.z);
                    w.wishBoneSuspension.lo_hub = new Vector3(0.75f * side, 0.3f, p.z);
                    w.wishBoneSuspension.up_ch0 = new Vector3(0.4f * side, 0.65f, p.z);
                    w.wishBoneSuspension.up_hub = new Vector3(0.72f * side, 0.65f, p.z);
                }
            }
        });

        //the car drops onto the grid from just above it: first the wheels hang, then they carry it
        Vector3[] hanging = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(0, car.Wheels[i].Compression);
            hanging[i] = car.Wheels[i].TireModel.transform.localPosition;
        }
        Host.RunFrames(20);
        for (int i = 0; i < 4; i++)
        {
            IRDSWheel w = car.Wheels[i];
            Vector3 loaded = w.TireModel.transform.localPosition;
            Assert.True(w.Compression > 0.1f);
            Assert.Equal(-w.SuspensionTravel, hanging[i].y, 4);
            // Position follows (compression - 1) * travel: compression 0.4 with travel 0.2 gives y
            // = -0.12, and compression 0 gives the hanging -travel checked above.
            Assert.Equal((w.Compression - 1) * w.SuspensionTravel, loaded.y, 4);
            // The inboard sign is +1 on the left and -1 on the right, so one comparison covers
            // both sides.
            float inboard = w.isLeft ? 1 : -1;
            Assert.True(hanging[i].x * inboard > loaded.x * inboard);//the hanging wheel swings in on its arm
            Assert.True(loaded.x * inboard > 0);
        }
        // The front pair is mirrored across the centre line.
        Assert.Equal(hanging[0].x, -hanging[1].x, 4);
    }
}
