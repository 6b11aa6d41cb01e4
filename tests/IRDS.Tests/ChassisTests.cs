using UnityEngine;
using Xunit;

// Job 15: aerodynamics and chassis aids added to the example's car prefab.
public class ChassisTests
{
    // How much the car's speed drops in one frame from the given speed straight ahead and level; it flies, high above the track.
    static float SpeedLostInTheAir(Rigidbody body, float speed, out float verticalChange)
    {
        // The heading is flattened so the set speed has no vertical part even if the car is
        // pitched.
        Vector3 forward = body.transform.forward, ahead = new Vector3(forward.x, 0, forward.z).normalized;
        body.velocity = ahead * speed;
        body.angularVelocity = Vector3.zero;
        Host.Frame();
        verticalChange = body.velocity.y;
        // Only the loss along the heading counts; sideways drift is ignored.
        return speed - Vector3.Dot(body.velocity, ahead);
    }

    [Fact]
    public void AntiRollBarsPushTheLoadedSideUpAndAirDragAndWingForcesGrowWithTheSquareOfSpeed()
    {
        IRDSCarControllInput car = CarControlTests.PlaceCar(prefab =>
        {
            prefab.AddComponent<IRDSAerodynamicResistance>();
            GameObject wing = new GameObject("RearWing");
            wing.transform.parent = prefab.transform;
            wing.transform.localPosition = new Vector3(0, 1.2f, -2);
            IRDSWing rearWing = wing.AddComponent<IRDSWing>();
            // Negative lift presses the car down.
            rearWing.liftCoefficient = -1.5f;
            rearWing.area = 0.8f;
            IRDSWheel[] wheels = prefab.GetComponent<IRDSCarControllInput>().Wheels;
            // Wheels are ordered FL, FR, RL, RR, so 2·axle and 2·axle+1 are one axle's pair.
            for (int axle = 0; axle < 2; axle++)
            {
                IRDSAntiRollBar bar = prefab.AddComponent<IRDSAntiRollBar>();
                bar.leftWheel = wheels[2 * axle];
                bar.rightWheel = wheels[2 * axle + 1];
            }
        });
        Rigidbody body = car.GetComponent<Rigidbody>();
        Host.RunFrames(20);

        //a steady right turn: the car rolls onto its left wheels and each bar pushes that side up, the other down
        IRDSDrivetrain drivetrain = car.GetDrivetrain();
        drivetrain.currentGear = drivetrain.gearWanted = 3;
        CarControlTests.Launch(car, 15);
        car.inputTorque = 0.3f;
        car.steerInput = 0.5f;
        Host.RunFrames(30);
        foreach (IRDSAntiRollBar bar in car.GetComponents<IRDSAntiRollBar>())
        {
            float difference = bar.leftWheel.Compression - bar.rightWheel.Compression;
            // Turning right loads the left side.
            Assert.True(difference > 0.05f);
            Assert.Equal(-bar.rightWheel.SuspensionOffsetForce, bar.leftWheel.SuspensionOffsetForce);
            // The bar's force is the compression difference times its stiffness, within 10%.
            Assert.InRange(bar.leftWheel.SuspensionOffsetForce, difference * bar.stiffness * 0.9f, difference * bar.stiffness * 1.1f);
        }
        car.inputTorque = car.steerInput = 0;

        //off the ground: the body's drag against the motion grows fourfold with twice the speed
        IRDSWing wing = car.GetComponentInChildren<IRDSWing>();
        wing.enabled = false;
        // 20 m up, with no wheel touching the ground.
        car.transform.position += Vector3.up * 20;
        float fall;
        // A frame with its result unused, so the car is already in the air at 20 m/s before the
        // frames that are measured.
        SpeedLostInTheAir(body, 20, out fall);
        float slow = SpeedLostInTheAir(body, 20, out fall);
        float fast = SpeedLostInTheAir(body, 40, out fall);
        Assert.True(slow > 0);
        // Twice the speed, four times the loss: drag grows with the square of speed.
        Assert.Equal(4, fast / slow, 1);
        // With no wing, the only vertical change in a frame is gravity: −9.81 × 0.02 ≈ −0.196 m/s
        // at 50 frames a second.
        Assert.Equal(Physics.gravity.y * Time.deltaTime, fall, 4);

        //the wing adds drag and, set to a negative lift, presses the car down: both four times as much at twice the speed
        wing.enabled = true;
        float slowDown, fastDown;
        // The body's own loss is subtracted, leaving the wing's share.
        float slowWing = SpeedLostInTheAir(body, 20, out slowDown) - slow;
        float fastWing = SpeedLostInTheAir(body, 40, out fastDown) - fast;
        Assert.True(slowWing > 0);
        Assert.Equal(4, fastWing / slowWing, 1);
        float gravity = Physics.gravity.y * Time.deltaTime;
        Assert.True(slowDown < gravity);
        // Subtracting gravity leaves the downforce's part, which must also be four times as much.
        Assert.Equal(4, (fastDown - gravity) / (slowDown - gravity), 1);
    }

    [Fact]
    public void MotorCycleLeansIntoATurnAndNarrowsItsSteeringWithSpeed()
    {
        IRDSCarControllInput car = CarControlTests.PlaceCar(prefab => prefab.AddComponent<IRDSMotorCycle>());
        IRDSMotorCycle motorCycle = car.GetComponent<IRDSMotorCycle>();
        IRDSWheel front = car.Wheels[1];//the last front wheel is the bike's front wheel
        Host.RunFrames(20);
        Assert.Equal(motorCycle.maxSteerAngle, front.GetMaxSteeringAngle(), 1);

        IRDSDrivetrain drivetrain = car.GetDrivetrain();
        drivetrain.currentGear = drivetrain.gearWanted = 3;
        CarControlTests.Launch(car, 20);
        car.inputTorque = 0.5f;
        car.steerInput = 1;
        Host.RunFrames(10);
        float kmh = car.GetCarSpeed() * 3.6f;
        Assert.InRange(front.GetMaxSteeringAngle(), 10, 20);
        // Steering lock narrows linearly from the full angle at rest to the least at
        // maxSpeedSteerAngle km/h; with 5° and 30° limits and 100 km/h, 72 km/h gives Lerp(5, 30,
        // 0.28) = 12°.
        Assert.Equal(Mathf.Lerp(motorCycle.minSteerAngle, motorCycle.maxSteerAngle, 1 - kmh / motorCycle.maxSpeedSteerAngle), front.GetMaxSteeringAngle(), 0);
        Assert.True(car.GetComponent<Rigidbody>().angularVelocity.y > 0);//turning right
        // z between 270 and 355 is a roll of 5° to 90° counted down from 360.
        Assert.InRange(car.transform.eulerAngles.z, 270, 355);//and leaning right, into the turn: a car would roll out of it
    }
}
