/*
 * Checks how AI cars overtake, avoid obstacles and get put back after being stuck or flipped, and
 * when the player's car is put back. Each test first builds a race scene, seeds Unity's random
 * generator and plays until racing is allowed. It then moves cars by hand and steps frames,
 * reading positions in waypoint 0's local frame. StartRace must run before Place, Right or Along,
 * because the line and the cars come from the built scene. Right and Along only mean across and
 * along the track while the cars stay on the straight that lines up with waypoint 0. Overlap and
 * HoldStill are shared by several tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 6 and 7: AI cars racing each other on the example's main straight, and stuck or upside-down cars put back.
public class RacingTests
{
    /// <summary>
    /// Read again on each access, so it always gives the line of the most recently built scene.
    /// </summary>
    static List<Transform> Line { get { return RaceScene.WaypointManager.waypointsSerialized; } }

    /// <summary>
    /// The tests treat the returned list as holding aiCars + 1 cars, with the extra car last, and
    /// the player's car at index 0 when there are no AI cars.
    /// </summary>
    static List<IRDSCarControllerAI> StartRace(RaceScene.Options options)
    {
        RaceScene.Build(options);
        // Seeding makes those draws repeat from run to run, so positions and timings match between
        // runs.
        UnityEngine.Random.InitState(1);//the drivers' settings are drawn at random
        Host.Play();
        while (!IRDSStatistics.GetCanRace())
            Host.Frame();
        return RaceScene.Manager.OpponentsVar;
    }

    // Sets a car on the racing line at a waypoint, some metres past it and some metres right of it, at a speed.
    static void Place(IRDSCarControllerAI car, int waypoint, float ahead, float right, float speed)
    {
        // Adding Line.Count before the modulo wraps negative indices: -1 becomes Line.Count - 1,
        // the waypoint before 0.
        Transform w = Line[(waypoint + Line.Count) % Line.Count];
        car.transform.rotation = w.rotation;
        // The 0.1 m lift starts the car just above the road surface.
        car.transform.position = w.position + w.forward * ahead + w.right * right + Vector3.up * 0.1f;
        // Only the linear velocity is set, all along the waypoint's forward; angular velocity is
        // left as it was.
        car.GetComponent<Rigidbody>().velocity = w.forward * speed;
    }

    // Metres right of the racing line, and metres along it from waypoint 0 (the main straight runs from waypoint 71 to StraightEnd).
    static readonly int StraightEnd = RaceScene.StraightSegments - RaceScene.StartOffset;
    /// <summary>
    /// Uses the car's centre point in waypoint 0's frame, where x is across the line and z is along
    /// it.
    /// </summary>
    static float Right(IRDSCarControllerAI car) { return Line[0].InverseTransformPoint(car.GetCenter().position).x; }
    static float Along(IRDSCarControllerAI car) { return Line[0].InverseTransformPoint(car.GetCenter().position).z; }

    // A slow car (held to 12 m/s) ahead and a fast one 40 m behind it on the main straight.
    static List<IRDSCarControllerAI> SlowAheadFastBehind(float slowRight)
    {
        // The slow car gets both a top speed limit of 12 and a starting speed of 12, so it holds
        // that speed. The fast car starts at 25 m/s, closing the 40 m gap at 13 m/s in about 3 s.
        List<IRDSCarControllerAI> cars = StartRace(new RaceScene.Options { aiCars = 1 });
        cars[0].GetCarInputs().isTopSpeedLimited = true;
        cars[0].GetCarInputs().topSpeedLimit = 12;
        Place(cars[0], -1, 0, slowRight, 12);
        Place(cars[1], -1, -40, 0, 25);
        // A few frames let the AI react to the new positions before the test measures.
        Host.RunFrames(5);
        return cars;
    }

    [Fact]
    public void AFasterCarPassesASlowerOneOnItsFreerSideThenGoesBackToTheLine()
    {
        // -3 puts the slow car 3 m left of the line, so the free side is the right.
        List<IRDSCarControllerAI> cars = SlowAheadFastBehind(-3);
        IRDSCarControllerAI slow = cars[0], fast = cars[1];
        // Minimum lateral gap, sampled only in frames where the two cars are alongside each other.
        float rightOfIt = float.MaxValue;
        // Stops once the fast car is 8 m clear, or after 20 s of game time, which includes the
        // wait for the start.
        while (Along(fast) < Along(slow) + 8 && Time.time < 20)
        {
            Host.Frame();
            // Alongside means the gap along the track is less than one car's depth.
            if (Mathf.Abs(Along(fast) - Along(slow)) < fast.GetCarDepth())
                rightOfIt = Mathf.Min(rightOfIt, Right(fast) - Right(slow));
        }

        Assert.True(Along(fast) > Along(slow) + 8, "the faster car got past");
        Assert.True(rightOfIt > fast.GetCarInputs().carSize.size.x, "beside it, it kept to its right, where there is more room, clear of it: " + rightOfIt);
        // The offset just after passing; it is positive when the pass was on the right. For
        // example, 4 m here must drop below 2 m within 2.5 s.
        float passed = Right(fast);
        Host.RunSeconds(2.5f);
        // Keeps the car on the straight, so Right still measures distance from the line.
        Assert.True(Along(fast) < Line[0].InverseTransformPoint(Line[StraightEnd].position).z, "still on the straight");
        Assert.True(Mathf.Abs(Right(fast)) < passed / 2, "back to the line: " + Right(fast) + " from " + passed);
    }

    [Fact]
    public void ACarHeldUnderWhatItMayDriveByOneAtItsOwnSpeedPullsOutToPassIt()
    {
        // aiCars = 1 gives two cars: the first is held to 25 m/s, and the second starts 9 m behind
        // it at the same speed.
        List<IRDSCarControllerAI> cars = StartRace(new RaceScene.Options { aiCars = 1 });
        IRDSCarControllerAI ahead = cars[0], held = cars[1];
        ahead.GetCarInputs().isTopSpeedLimited = true;
        ahead.GetCarInputs().topSpeedLimit = 25;
        held.overtakeSpeedDifference = 5;//it is not slower by that
        ahead.frontCollisionDistance = ahead.backCollisionDistance = 0;//it looks out for no car: it holds its line
        Place(ahead, -1, 0, 0, 25);
        Place(held, -1, -9, 0, 25);
        // At 25 m/s the pair covers about 75 m in 3 s.
        Host.RunSeconds(3);

        Assert.True(Along(ahead) < Line[0].InverseTransformPoint(Line[StraightEnd].position).z, "still on the straight");
        // A lateral gap wider than a car means it is no longer in line behind the leader.
        Assert.True(Mathf.Abs(Right(held) - Right(ahead)) > held.GetCarInputs().carSize.size.x, "pulled out of its wake to pass");
    }

    [Fact]
    public void ResetOvertakeOffsetsAimsAtTheLineAndARemovedCarIsNoLongerSeen()
    {
        // With the slow car on the line, neither side is freer.
        List<IRDSCarControllerAI> cars = SlowAheadFastBehind(0);
        IRDSCarControllerAI slow = cars[0], fast = cars[1];
        slow.frontCollisionDistance = slow.backCollisionDistance = 0;//it looks out for no car: it holds its line
        // Waits until the fast car is at least 1.5 m off the line, still time-capped.
        while (Mathf.Abs(Right(fast)) < 1.5f && Time.time < 20)
            Host.Frame();
        Assert.True(Mathf.Abs(Right(fast)) >= 1.5f, "the faster car moved off the line to pass");
        // It must still be more than a car depth behind, so the reset happens in the middle of the
        // move, before the cars are alongside.
        Assert.True(Along(fast) < Along(slow) - fast.GetCarDepth());

        // +1 when the car is left of the line, -1 when right. Multiplying the steer values by it
        // lets one comparison cover both sides.
        float toLine = -Mathf.Sign(Right(fast));
        // The removed car's object is still read later through Along and Right, so only its
        // presence to the other cars changes.
        RaceScene.PlaceCars.RemoveCar(slow, false);
        Host.Frame();
        // Steering one frame after the removal, before the reset, is the baseline.
        float steer = fast.GetCarInputs().GetSteerInput();
        fast.ResetOvertakeOffsets();
        Host.Frame();
        // The steer must move at least 0.01 toward the line within one frame of the reset.
        Assert.True(toLine * fast.GetCarInputs().GetSteerInput() > toLine * steer + 0.01f, "after the reset it steers for the line: " + steer + " then " + fast.GetCarInputs().GetSteerInput());

        float throughIt = float.MaxValue;
        // Drives on past where the removed car still stands, with a 30 s cap.
        while (Along(fast) < Along(slow) + 8 && Time.time < 30)
        {
            Host.Frame();
            if (Mathf.Abs(Along(fast) - Along(slow)) < fast.GetCarDepth())
                throughIt = Mathf.Min(throughIt, Mathf.Abs(Right(fast) - Right(slow)));
        }
        // A centre-to-centre lateral gap under a car's width means the footprints crossed while
        // the cars were alongside.
        Assert.True(throughIt < fast.GetCarInputs().carSize.size.x, "it drove through the removed car, no longer seeing it: " + throughIt);
    }

    // The footprints (carSize across and along each car) overlap.
    internal static bool Overlap(IRDSCarControllerAI a, IRDSCarControllerAI b)
    {
        // This is a separating-axis test on the two rectangles' four edge directions. It returns
        // false at the first axis where the centre distance exceeds the sum of the half-extents.
        // Height is ignored.
        foreach (Vector3 axis in new[] { a.transform.right, a.transform.forward, b.transform.right, b.transform.forward })
            if (Mathf.Abs(Vector3.Dot(b.transform.position - a.transform.position, axis)) > Reach(a, axis) + Reach(b, axis))
                return false;
        return true;
    }

    static float Reach(IRDSCarControllerAI car, Vector3 axis)
    {
        Vector3 size = car.GetCarInputs().carSize.size;
        // Half the rectangle's extent projected on a unit axis. For a car 2 m wide and 4 m long:
        // on its own right axis (1·2 + 0·4)/2 = 1. At 45° it is (0.707·2 + 0.707·4)/2 ≈ 2.12.
        return (Mathf.Abs(Vector3.Dot(car.transform.right, axis)) * size.x + Mathf.Abs(Vector3.Dot(car.transform.forward, axis)) * size.z) / 2;
    }

    [Fact]
    public void ThreeWideAFasterCarPassesBetweenTwoSlowerOnesSideBySideWithoutTouchingThem()
    {
        // Two AI cars plus one more give left, right and fast.
        List<IRDSCarControllerAI> cars = StartRace(new RaceScene.Options { aiCars = 2 });
        IRDSCarControllerAI left = cars[0], right = cars[1], fast = cars[2];
        fast.threeWideStyle = true;
        foreach (IRDSCarControllerAI slow in new[] { left, right })
        {
            // Disabling the AI component and zeroing inputs leaves the two cars driven only by the
            // velocity the loop forces on them.
            slow.enabled = false;//held side by side at 12 m/s, 6.1 m apart
            slow.GetCarInputs().setSteerInput(0);
            slow.GetCarInputs().setBrakeInput(0);
        }
        Place(left, -1, 0, -3.8f, 12);
        // The gap between them is centred 0.75 m left of the line, not on it.
        Place(right, -1, 0, 2.3f, 12);
        Place(fast, -1, -40, 0, 25);
        bool touched = false;
        float furthest = 0;
        while (Along(fast) < Along(left) + 8 && Time.time < 20)
        {
            foreach (IRDSCarControllerAI slow in new[] { left, right })
            {
                // Reset before every frame, so contact or drift cannot turn or slow them.
                slow.GetComponent<Rigidbody>().velocity = Line[0].forward * 12;
                slow.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            }
            Host.Frame();
            // Once true, it stays true for the rest of the loop.
            touched |= Overlap(fast, left) || Overlap(fast, right);
            // The widest lateral excursion, checked against the track's half width afterwards.
            furthest = Mathf.Max(furthest, Mathf.Abs(Right(fast)));
        }

        Assert.True(Along(fast) > Along(left) + 8, "it got past");
        Assert.False(touched, "it never touched them");
        Assert.True(furthest < RaceScene.HalfWidth, "on the track: " + furthest);
    }

    [Fact]
    public void AnObstacleAddedDuringTheExampleRaceIsKnownToEveryCarAndNoCarRunsIntoIt()
    {
        // The copy fixes the checked set to the cars racing before the obstacle is added.
        List<IRDSCarControllerAI> cars = new List<IRDSCarControllerAI>(StartRace(new RaceScene.Options()));
        while (Time.time < 20)
            Host.Frame();
        // The obstacle is placed at 20 s of game time.
        Transform w = Line[40];//standing on the racing line of the back straight, a second or two ahead of the leading cars
        // Spawned from the Coupe prefab, 0.3 m above the waypoint and facing along the line.
        IRDSCarControllerAI obstacle = RaceScene.PlaceCars.AddNewObstacle(Resources.Load("Cars/Coupe"), true, w.position + Vector3.up * 0.3f, w.rotation);
        Host.Frame();
        // One frame after it is added, every car's opponentCars must hold it.
        Assert.All(cars, car => Assert.Contains(obstacle, car.opponentCars));

        bool touched = false;
        // Ends when every car has finished or at 120 s.
        while (!cars.TrueForAll(car => car.GetEndRace()) && Time.time < 120)
        {
            Host.Frame();
            touched |= cars.Exists(car => Overlap(car, obstacle));
        }
        Assert.True(cars.TrueForAll(car => car.GetEndRace()), "every car finished");
        Assert.False(touched, "no car ran into it");
    }

    // Holds cars still (their speed zeroed each frame) until one leaves its spot: the seconds that took, or -1.
    static float HoldStill(List<IRDSCarControllerAI> cars, float seconds)
    {
        // Each position is read after a frame and compared with the starting spot. Speed is zeroed
        // after the check, so the car cannot drive away. A jump over 2 m therefore comes from the
        // library moving it, and the time found is accurate to one frame.
        float start = Time.time;
        List<Vector3> spots = cars.ConvertAll(car => car.transform.position);
        while (Time.time < start + seconds)
        {
            Host.Frame();
            for (int i = 0; i < cars.Count; i++)
                if (Vector3.Distance(cars[i].transform.position, spots[i]) > 2)
                    return Time.time - start;
            cars.ForEach(car => car.GetComponent<Rigidbody>().velocity = Vector3.zero);
        }
        return -1;
    }

    static void AssertOnWaypoint(IRDSCarControllerAI car, Transform waypoint)
    {
        // Offsets in the waypoint's frame: x is across, z is along, and y is height.
        Vector3 local = waypoint.InverseTransformPoint(car.transform.position);
        Assert.InRange(local.x, -0.3f, 0.3f);
        Assert.InRange(local.z, -0.3f, 1);//it sets off at the respawn speed
        // The height must sit between 0.3 m below and 0.1 m above respawnHeight over the waypoint.
        Assert.InRange(local.y, car.respawnHeight - 0.3f, car.respawnHeight + 0.1f);
        // A dot product above 0.99 allows about 8° of heading or tilt.
        Assert.True(Vector3.Dot(car.transform.forward, waypoint.forward) > 0.99f && car.transform.up.y > 0.99f, "upright, facing along the line");
    }

    [Fact]
    public void StuckAndUpsideDownAICarsArePutBackOnTheLineUnlessRespawnIsOff()
    {
        List<IRDSCarControllerAI> cars = StartRace(new RaceScene.Options { aiCars = 2 });
        // Two AI cars plus one more give three cars.
        IRDSCarControllerAI stuck = cars[0], kept = cars[1], upsideDown = cars[2];
        float unstuckTime = RaceScene.LevelLoad.unstuckTime, respawnTime = RaceScene.LevelLoad.respawnTime;
        kept.respawn = false;
        // Lifted 1 m and rolled 180° about its own forward axis, so it lands on its roof.
        upsideDown.transform.position += Vector3.up;
        upsideDown.transform.rotation = Quaternion.AngleAxis(180, upsideDown.transform.forward) * upsideDown.transform.rotation;
        float flipped = Time.time;
        // Captured before the car can be moved, as the place it should be put back.
        Transform waypoint = Line[stuck.GetCurrentWaypointS()];
        Vector3 keptAt = kept.transform.position;

        // HoldStill returns when the first car moves, which must be the stuck car, between
        // unstuckTime and 0.1 s later.
        Assert.InRange(HoldStill(new List<IRDSCarControllerAI> { stuck, kept }, unstuckTime + 0.5f), unstuckTime, unstuckTime + 0.1f);
        AssertOnWaypoint(stuck, waypoint);
        // Half a second more of holding must leave the car with respawn off unmoved.
        Assert.Equal(-1, HoldStill(new List<IRDSCarControllerAI> { kept }, 0.5f));
        Assert.True(Vector3.Distance(kept.transform.position, keptAt) < 0.5f, "with respawn off it stays");

        // Runs until 1 s past respawnTime, counted from when the car was flipped.
        Host.RunSeconds(flipped + respawnTime + 1 - Time.time);
        Assert.True(upsideDown.transform.up.y > 0.9f && upsideDown.GetCarInputs().GetOnTrack(), "the car on its roof is back on its wheels");
        Assert.True(Mathf.Abs(Right(upsideDown)) < 1, "on the line");

        //two cars jammed side by side behind waypoint 1, waiting for the same spot: one is put back at unstuckTime, the other once it is clear
        Place(stuck, 1, -3, -1.6f, 0);
        // 3.2 m apart, 3 m before waypoint 1, at rest.
        Place(upsideDown, 1, -3, 1.6f, 0);
        // The first of the three to move must go at unstuckTime.
        Assert.InRange(HoldStill(new List<IRDSCarControllerAI> { stuck, upsideDown, kept }, unstuckTime + 0.5f), unstuckTime, unstuckTime + 0.1f);
        // The car still more than 1 m off the line is the one not yet moved.
        IRDSCarControllerAI second = Mathf.Abs(Right(stuck)) > 1 ? stuck : upsideDown;
        // That car must be put back within 3 s, once the spot is free.
        Assert.InRange(HoldStill(new List<IRDSCarControllerAI> { second, kept }, 3), 0, 3);
        AssertOnWaypoint(second, Line[1]);
        Assert.False(Overlap(stuck, upsideDown), "not on top of each other");
    }

    [Fact]
    public void APlayersStuckCarIsPutBackOnlyWithAlwaysRespawn()
    {
        // With no AI cars and the demo off, the only car is the player's.
        IRDSCarControllerAI player = StartRace(new RaceScene.Options { aiCars = 0, aiDemo = false })[0];
        List<IRDSCarControllerAI> held = new List<IRDSCarControllerAI> { player };
        Transform waypoint = Line[player.GetCurrentWaypointS()];
        Assert.True(player.GetCarInputs().carPilot);
        Assert.False(player.alwaysRespawn);

        // Held past unstuckTime without being moved.
        Assert.Equal(-1, HoldStill(held, RaceScene.LevelLoad.unstuckTime + 1));
        player.alwaysRespawn = true;
        // Once alwaysRespawn is set, a put-back is expected within 0.1 s, without a fresh
        // unstuckTime wait.
        Assert.InRange(HoldStill(held, 1), 0, 0.1f);
        AssertOnWaypoint(player, waypoint);
    }
}
