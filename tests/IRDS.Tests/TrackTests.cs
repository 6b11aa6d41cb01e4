/*
 * Checks the track built by RaceScene: the processed waypoint data against the shape of the track,
 * then the player's car moved waypoint by waypoint with its body kinematic, to test laps, going
 * backwards, the wrong way, the pit lane and sub tracks. The last test lets an AI car drive the
 * race on its own and watches which track it is on. Each test builds a fresh scene; the moved-car
 * tests go through PlayToTheStart, which waits for the start and then holds the car still for
 * MoveTo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 3 and 4: the track data processed as the editor does it, and a car following the waypoints.
public class TrackTests
{
    [Fact]
    public void ProcessingGivesDistancesRadiiAndNearestTrackLimits()
    {
        RaceScene.Build(new RaceScene.Options { aiCars = 0 });
        IRDSWPManager track = RaceScene.WaypointManager;
        float[] distance = track.SegmentDistanceFromStart1;
        // The track is two circles joined by tangent straights, like a belt on two pulleys: a is
        // the tilt of the straights, each 2D·cos(a) long in total, and the wide and tight arcs
        // span π + 2a and π − 2a. With equal radii, a is 0 and the length is 2D + 2πR.
        float a = Mathf.Asin((RaceScene.WideRadius - RaceScene.TightRadius) / RaceScene.CentreDistance);
        float length = 2 * RaceScene.CentreDistance * Mathf.Cos(a) + RaceScene.WideRadius * (Mathf.PI + 2 * a) + RaceScene.TightRadius * (Mathf.PI - 2 * a);

        // The line starts StartOffset segments before the end of the first straight, so the wide
        // bend begins at StraightSegments − StartOffset and the tight bend after the wide bend and
        // the second straight.
        int n = track.racingLine.transform.childCount, wideBend = RaceScene.StraightSegments - RaceScene.StartOffset, tightBend = wideBend + RaceScene.WideSegments + RaceScene.StraightSegments;

        Assert.False(track.dataNotProcessed);
        Assert.Equal(n, track.numsegments);
        for (int i = 1; i < distance.Length; i++)
            Assert.True(distance[i] > distance[i - 1]);
        // The last distance plus the gap back to waypoint 0 is a lap along chords, which is a
        // little shorter than the true arcs, so the lap lies between 97% of the computed length
        // and the length itself.
        Assert.InRange(distance[n - 1] + Vector3.Distance(track.waypointsSerialized[n - 1].position, track.waypointsSerialized[0].position), 0.97f * length, length);
        // Waypoint 3 lies on the straight; the others sit halfway around each bend.
        float straight = track.radius1[3], wide = track.radius1[wideBend + RaceScene.WideSegments / 2], tight = track.radius1[tightBend + RaceScene.TightSegments / 2];
        Assert.InRange(tight, 20, 30);
        Assert.True(tight < wide && wide < straight);
        for (int i = 0; i < n; i++)
        {
            // Each racing line waypoint's nearest limit points share its index, so the limits were
            // laid out one-to-one with the line.
            Assert.Equal(i, track.currentWaypointLeft1[i]);
            Assert.Equal(i, track.currentWaypointRight1[i]);
        }
    }

    static void MoveTo(Transform car, Transform waypoint, float ahead, int frames)
    {
        // The car is placed a little ahead of the waypoint along its heading and half a unit up,
        // facing the same way; being kinematic, it stays where it is put.
        car.position = waypoint.position + waypoint.forward * ahead + Vector3.up * 0.5f;
        car.rotation = waypoint.rotation;
        Host.RunFrames(frames);
    }

    // Plays the scene built to the start; the player's car, held kinematic for MoveTo.
    static IRDSCarControllerAI PlayToTheStart()
    {
        Host.Play();
        // Moves only count once the race may start.
        while (!IRDSStatistics.GetCanRace())
            Host.Frame();
        IRDSCarControllerAI car = RaceScene.Manager.OpponentsVar[0];
        // Kinematic, so gravity and collisions cannot move it away from where MoveTo puts it.
        car.GetComponent<Rigidbody>().isKinematic = true;
        return car;
    }

    [Fact]
    public void ACarMovedAlongTheLineCountsLapsGoesBackAndSeesTheWrongWay()
    {
        RaceScene.Build(new RaceScene.Options { aiCars = 0, aiDemo = false, laps = 5 });
        IRDSCarControllerAI car = PlayToTheStart();
        IRDSNavigateTWaypoints navigation = car.GetNavigateTWaypoints();
        System.Collections.Generic.List<Transform> line = RaceScene.WaypointManager.waypointsSerialized;

        for (int lap = 0; lap < 2; lap++)
            for (int i = 0; i < line.Count; i++)
                MoveTo(car.transform, line[i], 1, 3);
        // After two laps the car is placed at waypoint 0 again, crossing the line a second time;
        // starting on lap 1, it is now on lap 3.
        MoveTo(car.transform, line[0], 1, 3);

        Assert.Equal(3, car.GetLap());
        Assert.True(car.fastestLapTime > 0);
        // The lower bound is the time those moves took, less 0.1 s of slack; the upper bound is
        // the time since the race started.
        Assert.InRange(car.GetTotalTime(), 2 * 60 * 3 * Time.fixedDeltaTime - 0.1f, Time.time - IRDSStatistics.raceStartTime);

        MoveTo(car.transform, line[10], 1, 20);
        int next = navigation.NextWaypoint;
        for (int i = 9; i >= 5; i--)
            MoveTo(car.transform, line[i], 1, 10);
        // Walking back from waypoint 10 to 5 takes the expected next waypoint back with it, and
        // since the car still faces forward it is not going the wrong way.
        Assert.True(navigation.NextWaypoint < next);
        Assert.False(car.wrongWay);

        // Turned round at the same place, one frame is enough to flag it going the wrong way.
        car.transform.rotation = line[5].rotation * Quaternion.Euler(0, 180, 0);
        Host.Frame();
        Assert.True(car.wrongWay);
    }

    [Fact]
    public void ACarMovedThroughThePitLaneCountsEachLapOnceWhole()
    {
        // The same moves run twice, once with the scene's pit lane and once with it moved, each
        // time on a freshly built scene.
        foreach (bool laneCrossesTheLine in new[] { true, false })
        {
            RaceScene.Build(new RaceScene.Options { aiCars = 0, aiDemo = false, laps = 5 });
            List<Transform> line = RaceScene.WaypointManager.waypointsSerialized;
            if (!laneCrossesTheLine)
            {
                //the pit lane moved beside the back straight: it leaves the line at waypoint 42 and rejoins it at 53
                Transform lane = RaceScene.WaypointManager.pitLine.transform;
                for (int i = 0; i < lane.childCount; i++)
                {
                    // Pit point i sits 10 units to the left of line waypoint 42 + i, with the same
                    // heading.
                    lane.GetChild(i).position = line[42 + i].position - line[42 + i].right * 10;
                    lane.GetChild(i).rotation = line[42 + i].rotation;
                }
                // The track is processed again so the pit data follows the moved lane.
                RaceScene.WaypointManager.ProcessTrackData();
            }
            IRDSCarControllerAI car = PlayToTheStart();
            IRDSNavigateTWaypoints navigation = car.GetNavigateTWaypoints();
            List<float> laps = new List<float>();
            car.onLapCompleted.AddListener(() => laps.Add(car.GetEllapsedTime()));
            car.GetCarInputs().SetGoPits(true);

            // The car follows the line until navigation reports it has turned into the pit lane.
            for (int i = 0; !navigation.onPits; i++)
                MoveTo(car.transform, line[i], 1, 3);
            foreach (Transform waypoint in IRDSWPManager.pitWaypoints)
                MoveTo(car.transform, waypoint, 1, 3);
            Assert.False(navigation.onPits);
            // The last move uses i equal to line.Count, which the modulo turns into waypoint 0, so
            // the car finishes by crossing the start line.
            for (int i = RaceScene.WaypointManager.maxSpeedLimit; i <= line.Count; i++)
                MoveTo(car.transform, line[i % line.Count], 1, 3);

            //a lap counted where the lane crosses the start line, and at the line; each a whole lap
            Assert.Equal(laneCrossesTheLine ? 2 : 1, laps.Count);
            Assert.Equal(laneCrossesTheLine ? 3 : 2, car.GetLap());
            // Laps counted through the lane are whole laps: their times add up to the total and
            // the shortest is the fastest lap, to three decimals.
            Assert.Equal(laps.Sum(), car.GetTotalTime(), 3);
            Assert.Equal(laps.Min(), car.fastestLapTime, 3);
        }
    }

    // A copy of stretch from..to of a track's racing line and limits, as a sub track's containers.
    static IRDSManager.IRDSSubTrackData CopyOf(IRDSManager.IRDSSubTrackData track, int from, int to)
    {
        // The three containers line up with the three lists below: racing line, right limit, left
        // limit.
        GameObject[] containers = { new GameObject("InnerLine"), new GameObject("InnerRight"), new GameObject("InnerLeft") };
        List<Transform>[] lines = { track.waypointsSerialized, track.waypointsRightSerialized, track.waypointsLeftSerialized };
        for (int k = 0; k < 3; k++)
            for (int i = from; i <= to; i++)
            {
                GameObject point = new GameObject("Inner" + k + "_" + i);
                point.transform.parent = containers[k].transform;
                point.transform.position = lines[k][i].position;
                point.transform.rotation = lines[k][i].rotation;
                point.AddComponent<IRDSSpeedLimits>();
            }
        return new IRDSManager.IRDSSubTrackData { racingLine = containers[0], trackRightContainer = containers[1], trackLeftContainer = containers[2] };
    }

    [Fact]
    public void ASubTrackOfASubTrackIsMeasuredOnItAndACarRejoiningATrackHeadsForItsNextCheckPoint()
    {
        RaceScene.Build(new RaceScene.Options { aiCars = 0, aiDemo = false, subTrack = true, checkPoints = 4 });
        IRDSManager.IRDSSubTrackData subTrack = RaceScene.Manager.mainManager[0];
        //an inner track along the sub track's own waypoints 2 to 14, leaving and rejoining it there
        IRDSManager.IRDSSubTrackData inner = CopyOf(subTrack, 2, 14);
        // Track numbers count the main track as 0, so here mainManager[0] is track 1; the inner
        // track leaves and rejoins it at that track's waypoints 2 and 14.
        inner.myMainTrackInitial = inner.myMainTrackEnd = 1;
        inner.mainTrackInitialWaypoint = 2;
        inner.mainTrackEndWaypoint = 14;
        RaceScene.Manager.mainManager.Add(inner);
        foreach (int waypoint in new[] { 10, 20, 25 })
        {
            IRDSCheckPoints checkPoint = new GameObject("SubCheckPoint").AddComponent<IRDSCheckPoints>();
            checkPoint.myCheckPointWaypoint = waypoint;
            subTrack.checkPoints.Add(checkPoint);
        }
        // Processed again so the inner track and the new checkpoints are measured.
        RaceScene.WaypointManager.ProcessTrackData();

        //it is as long as the stretch of the sub track it runs along, and that stretch's bends set its mean radius
        Assert.Equal(inner.totalSubTrackDisance, inner.myTotalDistance, 2);
        Assert.InRange(inner.avarageRadiusForSpeedMainTrack, RaceScene.SubTrackTightRadius * 0.8f, RaceScene.SubTrackRadius * 1.2f);

        IRDSCarControllerAI car = PlayToTheStart();
        IRDSNavigateTWaypoints navigation = car.GetNavigateTWaypoints();
        MoveTo(car.transform, inner.waypointsSerialized[0], 1, 1);
        // The inner track was added after the sub track, so it is track 2.
        navigation.SwitchTrack(2, false, -1);
        foreach (Transform waypoint in inner.waypointsSerialized)
            MoveTo(car.transform, waypoint, 1, 3);
        Assert.Equal(1, navigation.currentTrack);
        Assert.Equal(1, car.currentCheckPoint);//the sub track's checkpoint at 20, after where it rejoined at 14
        // The car follows the sub track from waypoint 15 until navigation moves it back onto the
        // main track.
        for (int i = 15; navigation.currentTrack == 1; i++)
            MoveTo(car.transform, subTrack.waypointsSerialized[i], 1, 3);
        Assert.Equal(0, navigation.currentTrack);
        Assert.Equal(2, car.currentCheckPoint);//the main track's checkpoint at 45, after where it rejoined at 43
    }

    [Fact]
    public void ACarSetToShortestTakesTheSubTrackEachLapAndRejoinsTheMainTrack()
    {
        RaceScene.Build(new RaceScene.Options { aiCars = 1, subTrack = true });
        Host.Play();
        IRDSCarControllerAI shortest = RaceScene.Manager.OpponentsVar[0], fastest = RaceScene.Manager.OpponentsVar[1];
        shortest.subTrackChoosedMode = IRDSCarControllerAI.SubTrackChooseModes.Shortest;
        IRDSNavigateTWaypoints navigation = shortest.GetNavigateTWaypoints();
        int track = 0, entries = 0, returns = 0, offTrack = 0;
        float position = float.MaxValue;

        // A cap of 5000 frames ends the loop if the car never finishes the race.
        for (int frame = 0; frame < 100 * 50 && !shortest.GetEndRace(); frame++)
        {
            Host.Frame();
            // Only changes of track are counted, so each entry and each return is counted once,
            // however many frames the car spends there.
            if (navigation.currentTrack != track)
            {
                track = navigation.currentTrack;
                if (track == 1)
                    entries++;
                else
                    returns++;
            }
            Assert.Equal(0, fastest.GetNavigateTWaypoints().currentTrack);
            if (IRDSStatistics.GetCanRace())
                offTrack += shortest.GetCarInputs().GetOnTrack() ? 0 : 1;
            // The progress value is checked once every 50 frames, so it must fall steadily from
            // one sample to the next.
            if (IRDSStatistics.GetCanRace() && frame % 50 == 0)
            {
                //the standings' progress value: lower is further on, each second, on the sub track as on the main track
                Assert.True(shortest.GetPosition() < position);
                position = shortest.GetPosition();
            }
        }

        // Two entries and two returns over a finished race show the sub track taken on two laps,
        // each time rejoining the main track.
        Assert.Equal(3, shortest.GetLap());
        Assert.Equal(2, entries);
        Assert.Equal(2, returns);
        Assert.Equal(0, offTrack);
    }
}
