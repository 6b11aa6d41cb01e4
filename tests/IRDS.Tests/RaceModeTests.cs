/*
 * Runs the example race in each race mode and checks laps, timers, checkpoints, the flag, speed
 * traps, cops and the HUD text that IRDSStatistics shows. Race builds the scene, lets a callback
 * change the menu before play, seeds the draw, plays through the 4 s countdown and returns the
 * standings list. Drive and Place then move cars by setting their transform and velocity directly,
 * one waypoint a frame, instead of letting them drive. AddLabel and StandingsTexts read back what
 * the statistics object displays; StandingsTexts orders its Driver# texts by place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 9: the race modes and cops (shared/RULES.md), each through Place and Stats as the example joins them; cars are
// moved by setting their transforms. Job 10: what IRDSStatistics shows of the current car and the standings.
public class RaceModeTests
{
    // Builds the example's race with the menu's choices, plays it and runs the countdown; returns the standings.
    static List<IRDSCarControllerAI> Race(RaceScene.Options options, Action<IRDSLevelLoadVariables> menu = null)
    {
        RaceScene.Build(options);
        // The callback runs after Build and before Play, so its settings are in place when the
        // race starts.
        if (menu != null)
            menu(RaceScene.LevelLoad);
        UnityEngine.Random.InitState(1);
        Host.Play();
        Host.RunSeconds(4);
        Assert.True(IRDSStatistics.GetCanRace());
        return RaceScene.Statistics.GetAllDriversList();
    }

    // Drives a car waypoint by waypoint along its track, a waypoint a step, at the speed given.
    static void Drive(IRDSCarControllerAI car, int waypoints, float speed = 20)
    {
        List<Transform> line = car.GetNavigateTWaypoints().waypoints;
        // The walk starts at the car's current waypoint and wraps with % line.Count, so a count
        // larger than the lap goes on past the line.
        for (int i = 0, w = car.GetCurrentWaypointS(); i < waypoints; i++, w = (w + 1) % line.Count)
        {
            // Each step puts the car 1 m past the waypoint along its forward axis, facing the
            // waypoint's way.
            Place(car, line[w].position + line[w].forward, line[w].rotation, speed);
            Host.Frame();
        }
    }

    static void Place(IRDSCarControllerAI car, Vector3 position, Quaternion rotation, float speed)
    {
        car.transform.position = position + Vector3.up * 0.3f;
        // Rotation is set before velocity, so the velocity follows the car's new forward.
        car.transform.rotation = rotation;
        car.GetComponent<Rigidbody>().velocity = car.transform.forward * speed;
    }

    // One of Stats' extra labels, as the scene's builder would set it up.
    static GUIText AddLabel(Action<IRDSStatistics.IRDSLabels> kind)
    {
        IRDSStatistics.IRDSLabels label = new IRDSStatistics.IRDSLabels { guitext = new GameObject("Label").AddComponent<GUIText>() };
        kind(label);
        // newLabels is replaced, not added to, so each test has only the label it asked for.
        RaceScene.Statistics.newLabels = new[] { label };
        return label.guitext;
    }

    // The standings text Stats shows for each place, first to last.
    static string[] StandingsTexts()
    {
        return RaceScene.Statistics.GetComponentsInChildren<GUIText>().Where(t => t.name.StartsWith("Driver#"))
            .OrderBy(t => int.Parse(t.name.Substring(7))).Select(t => t.text).ToArray();
    }

    [Fact]
    public void CircuitCarFinishesAfterTotalLapsWithTotalTimeTheSumOfItsLaps()
    {
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options());
        IRDSCarControllerAI car = drivers[drivers.Count - 1];
        float laps = 0;
        // The listener adds up the elapsed lap time at each completed lap, to compare with the
        // total at the end.
        car.onLapCompleted.AddListener(() => laps += car.GetEllapsedTime());
        int lapLength = car.GetNavigateTWaypoints().waypoints.Count;
        Drive(car, lapLength - 1 - car.GetCurrentWaypointS());//to the last waypoint before the line

        // Then the car covers all laps but one waypoint, so it stops just short of the finish and
        // has not yet ended.
        Drive(car, lapLength * IRDSStatistics.TotalLaps - 1);
        Assert.False(car.GetEndRace());
        Drive(car, 2);

        Assert.True(car.GetEndRace());
        Assert.Equal(IRDSStatistics.TotalLaps + 1, car.GetLap());
        Assert.Equal(laps, car.GetTotalTime(), 3);
        // The total must be at least 0.9 of two laps' worth of frames, at one step a waypoint, and
        // under 10 s.
        Assert.InRange(car.GetTotalTime(), 2 * lapLength * Time.fixedDeltaTime * 0.9f, 10);
    }

    [Fact]
    public void SprintIsOneLap()
    {
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.Sprint });
        IRDSCarControllerAI car = drivers[0];

        Assert.Equal(1, IRDSStatistics.TotalLaps);
        Drive(car, car.GetNavigateTWaypoints().waypoints.Count + 1);
        Assert.True(car.GetEndRace());
        // With one lap, the total time equals that lap's elapsed time.
        Assert.Equal(car.GetEllapsedTime(), car.GetTotalTime(), 3);
    }

    [Fact]
    public void LastManStandingByLapsPutsTheLastCarOutEachLapOfTheLeader()
    {
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.LastManStanding });
        // There is one lap for each car to drop out; with four drivers, that is three laps.
        Assert.Equal(drivers.Count - 1, IRDSStatistics.TotalLaps);
        IRDSCarControllerAI leader = drivers[0];

        Drive(leader, leader.GetNavigateTWaypoints().waypoints.Count + 1);
        Host.RunSeconds(0.3f);

        IRDSCarControllerAI[] outCars = drivers.Where(c => c.GetEndRace()).ToArray();
        Assert.Single(outCars);
        Assert.Equal(drivers.Count, outCars[0].racePosition);
        // The car put out holds last place, and every car still in has a smaller GetPosition than
        // it.
        Assert.All(drivers.Where(c => !c.GetEndRace()), c => Assert.True(c.GetPosition() < outCars[0].GetPosition()));
        Assert.StartsWith("DQ" + drivers.Count + ".  " + outCars[0].driverName, StandingsTexts()[drivers.Count - 1]);
    }

    [Fact]
    public void LastManStandingByTimePutsTheLastCarOutEachCount()
    {
        GUIText timer = null;
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.LastManStanding }, menu =>
        {
            menu.lastManStandingIsByTime = true;
            // The counter puts a car out every 2 s.
            menu.lastManStandingCounterTime = 2;
            timer = AddLabel(label => label.displayLastManTimer = true);
        });
        Host.RunSeconds(1);
        // After 1 s, every car's counter has about 1 s left of its 2.
        Assert.All(drivers, c => Assert.InRange(c.lastManStandingTimeLeft, 0.5f, 1.5f));
        Assert.Matches(@"^00:0[01]:\d{3}$", timer.text);

        // At 2.2 s the first count has ended, and exactly one car, the fourth, is out.
        Host.RunSeconds(1.2f);
        IRDSCarControllerAI first = Assert.Single(drivers, c => c.GetEndRace());
        Assert.Equal(4, first.racePosition);
        // Four more seconds cover the remaining counts, after which every car has ended and the
        // places run 1 to 4.
        Host.RunSeconds(4);

        Assert.All(drivers, c => Assert.True(c.GetEndRace()));
        Assert.Equal(new[] { 1, 2, 3, 4 }, drivers.Select(c => c.racePosition).ToArray());
        string[] texts = StandingsTexts();
        Assert.StartsWith("1.  ", texts[0]);
        Assert.StartsWith("DQ4.  " + first.driverName, texts[3]);
    }

    [Fact]
    public void CheckPointsAddTimeAndACarIsOutAtZero()
    {
        GUIText timer = null;
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.CheckPoints }, menu => timer = AddLabel(label => label.displayCheckPointTimer = true));
        IRDSCarControllerAI car = drivers[0];
        // The timer is expected in the forties of seconds right after the countdown.
        Assert.Matches(@"^00:4\d:\d{3}$", timer.text);
        IRDSCheckPoints first = RaceScene.WaypointManager.checkPoints[0];
        float before = car.checkPointTimeLeft;
        // Up to 1 s of the start time may already be used when it is read.
        Assert.InRange(before, RaceScene.Manager.checkPointStartTime - 1, RaceScene.Manager.checkPointStartTime);

        int count = IRDSWPManager.mainWaypoints.Count;
        // This counts waypoints to the checkpoint, wrapped. For example, a checkpoint at 5 and a
        // car at 70 of 72 give (5 - 70 + 72) % 72 = 7.
        int toCheckPoint = (first.myCheckPointWaypoint - car.GetCurrentWaypointS() + count) % count;
        Drive(car, toCheckPoint + 2);

        Assert.Equal(1, car.currentCheckPoint);
        // The time left grows by the checkpoint's extra time and shrinks by one fixed step for
        // each driven frame, checked to one decimal.
        Assert.Equal(before + first.checkPointExtraTime - (toCheckPoint + 2) * Time.fixedDeltaTime, car.checkPointTimeLeft, 1);
        // With 0.1 s left, the time runs out within the next 0.2 s; the counter is expected to
        // stop at 0, not go negative.
        car.checkPointTimeLeft = 0.1f;
        Host.RunSeconds(0.2f);
        Assert.True(car.GetEndRace());
        Assert.Equal(0, car.checkPointTimeLeft);
    }

    [Fact]
    public void CheckPointsPlaceTheCarThatFinishedAheadOfTheCarsOutOfTimeAndThoseByHowFarTheyGot()
    {
        // A 3 s start time on the manager runs out for the other cars, while the finisher's 1000 s
        // let it finish the lap.
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.CheckPoints, laps = 1 }, menu => RaceScene.Manager.checkPointStartTime = 3);
        IRDSCarControllerAI finisher = drivers[drivers.Count - 1];
        finisher.checkPointTimeLeft = 1000;
        // This runs up to 60 s, stopping early once every car has ended.
        for (int i = 0; i < 60 && !drivers.All(c => c.GetEndRace()); i++)
            Host.RunSeconds(1);
        Host.RunSeconds(0.3f);

        IRDSCarControllerAI[] standings = RaceScene.Statistics.GetAllDrivers();
        Assert.Same(finisher, standings[0]);
        Assert.Equal(IRDSStatistics.TotalLaps + 1, finisher.GetLap());
        Assert.All(standings.Skip(1), c => Assert.True(c.GetEndRace() && c.checkPointTimeLeft == 0));
        // From second place on, each car out of time must have a smaller GetPosition than the car
        // after it.
        for (int i = 2; i < standings.Length; i++)
            Assert.True(standings[i - 1].GetPosition() < standings[i].GetPosition());
        Assert.StartsWith("1.  " + finisher.driverName, StandingsTexts()[0]);
    }

    [Fact]
    public void CaptureTheFlagTakenByTouchAndByACopsHitAndItsHolderPlacedFirst()
    {
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.CaptureTheFlag });
        // The flag is the one car with hitObject set. It is not among the drivers in the
        // standings, and every driver runs in cop mode.
        IRDSCarControllerAI flag = RaceScene.Manager.OpponentsVar.Single(c => c.hitObject);
        Assert.DoesNotContain(flag, drivers);
        Assert.All(drivers, c => Assert.True(c.copMode));
        IRDSCarControllerAI holder = drivers[2], cop = drivers[3];

        // The holder is placed 1 m behind the flag, facing the flag's way, at rest. By the second
        // frame it is expected to hold the flag.
        Place(holder, flag.transform.position - flag.transform.forward, flag.transform.rotation, 0);
        Host.Frame();
        Host.Frame();
        Assert.True(holder.haveTheFlag);
        Host.Frame();
        // A frame later the flag sits on the holder's centre, checked on x and z to one decimal.
        Assert.Equal(holder.GetCenter().position.x, flag.transform.position.x, 1);
        Assert.Equal(holder.GetCenter().position.z, flag.transform.position.z, 1);

        // The cop comes from 3 m behind at 5 over its hit strength while the holder is stopped, so
        // the flag passes to the cop.
        Place(cop, holder.transform.position - holder.transform.forward * 3, holder.transform.rotation, cop.captureTheFlagHitStrength + 5);
        holder.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Host.Frame();
        Assert.True(cop.haveTheFlag);
        Assert.False(holder.haveTheFlag);

        // Setting the cop's lap past the total ends its race. The flag holder is expected first,
        // shown as F1.
        cop.SetLap(IRDSStatistics.TotalLaps + 1);
        Host.RunSeconds(0.3f);
        Assert.Same(cop, RaceScene.Statistics.GetAllDrivers()[0]);
        Assert.StartsWith("F1.  " + cop.driverName, StandingsTexts()[0]);
    }

    // Metres from the racing line: from the line between the waypoint a car has passed and the next.
    static float FromLine(IRDSCarControllerAI car)
    {
        IRDSNavigateTWaypoints nav = car.GetNavigateTWaypoints();
        Vector3 from = nav.waypoints[nav.PreviousNextWaypoint].position, to = nav.waypoints[(nav.PreviousNextWaypoint + 1) % nav.waypoints.Count].position;
        // The y of the cross of the unit line direction and the car's offset is the sideways
        // distance on the ground. For example, a car 3 m to the right of a line heading along z
        // gives 3.
        return Mathf.Abs(Vector3.Cross((to - from).normalized, car.GetCenter().position - from).y);
    }

    [Fact]
    public void CaptureTheFlagChangesHandsByDrivingAndTheChasersKeepToTheTrack()
    {
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.CaptureTheFlag });
        IRDSCarControllerAI first = null, taker = null;
        float[] offTrack = new float[drivers.Count];
        // The loop is bounded at 200 s of game time.
        while (drivers.Exists(c => !c.GetEndRace()) && Time.time < 200)
        {
            Host.Frame();
            // SingleOrDefault also fails the test if two cars hold the flag at once.
            IRDSCarControllerAI holder = drivers.SingleOrDefault(c => c.haveTheFlag);
            // first is the first car seen with the flag, and taker is the first other car to hold
            // it later.
            if (first == null)
                first = holder;
            else if (holder != first && taker == null)
                taker = holder;
            for (int i = 0; i < drivers.Count; i++)
                offTrack[i] += FromLine(drivers[i]) > RaceScene.HalfWidth ? Time.deltaTime : 0;
        }
        Assert.NotNull(taker);
        Assert.All(drivers, c => Assert.True(c.GetEndRace()));
        Assert.All(offTrack, seconds => Assert.InRange(seconds, 0, 1));//beyond the track limits for no more than a second in all
    }

    [Fact]
    public void SpeedTrapsAddTheSpeedAndTheStandingsSortHighestFirst()
    {
        GUIText speed = null;
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { mode = IRDSManager.RaceModes.SpeedTrap }, menu => speed = AddLabel(label => label.displaySpeedTrap = true));
        IRDSCarControllerAI fast = drivers[3], slow = drivers[2];
        int secondTrap = RaceScene.WaypointManager.checkPoints[1].myCheckPointWaypoint, count = fast.GetNavigateTWaypoints().waypoints.Count;

        // fast is driven at 30 and slow at 20, each to two waypoints past the second trap.
        Drive(fast, (secondTrap - fast.GetCurrentWaypointS() + count) % count + 2, 30);
        Drive(slow, (secondTrap - slow.GetCurrentWaypointS() + count) % count + 2, 20);
        Host.Frame();

        // Each trap adds the car's speed, so two traps give 2 * 30 = 60 and 2 * 20 = 40.
        Assert.Equal(60, fast.speedTrapPoints, 0);
        Assert.Equal(40, slow.speedTrapPoints, 0);
        Assert.Equal(2, fast.currentCheckPoint);
        IRDSCarControllerAI[] standings = RaceScene.Statistics.GetAllDrivers();
        Assert.Same(fast, standings[0]);
        Assert.Same(slow, standings[1]);
        RaceScene.Camera.changeTarget(fast.GetCarInputs().GetInstanceID());
        Host.Frame();
        // The label shows the points times 3.6 with no decimals: 60 * 3.6 = 216.
        Assert.Equal(string.Format("{0:0}", fast.speedTrapPoints * 3.6f), speed.text);
    }

    [Fact]
    public void CopPatrolsUnderItsSpeedAndTargetsARacerWithinLockOnDistance()
    {
        List<IRDSCarControllerAI> drivers = Race(new RaceScene.Options { aiCars = 1 }, menu =>
        {
            menu.activateCopMode = true;
            menu.numberOfCops = 1;
            menu.copPatrolSpeed = 10;
            // The racer is then moved to waypoint 8 at 30, away from the cop, so the cop's patrol
            // speed can be seen alone.
            menu.copLockOnDistance = 5;
        });
        IRDSCarControllerAI cop = RaceScene.Manager.OpponentsVar.Single(c => c.copMode), racer = drivers.Single();
        Transform far = racer.GetNavigateTWaypoints().waypoints[8];
        Place(racer, far.position, far.rotation, 30);

        float fastest = 0;
        for (int i = 0; i < 400; i++)
        {
            Host.Frame();
            fastest = Mathf.Max(fastest, cop.GetCarInputs().GetCarSpeed());
        }
        // Over 400 frames, the cop's top speed stays near its patrol speed of 10, between 8 and
        // 10.5.
        Assert.InRange(fastest, 8, 10.5f);

        int count = racer.GetNavigateTWaypoints().waypoints.Count;
        Drive(racer, (cop.GetCurrentWaypointS() - racer.GetCurrentWaypointS() + count) % count, 10);//round to the cop, its waypoints followed
        // The racer is set 3 m to the cop's left and 1 m ahead, at the cop's speed and within its
        // lock-on distance. A negative steer is a turn to the left.
        Place(racer, cop.transform.position - cop.transform.right * 3 + cop.transform.forward, cop.transform.rotation, cop.GetCarInputs().GetCarSpeed());
        Host.Frame();
        Assert.True(cop.GetCarInputs().GetSteerInput() < -0.05f);//on the straight, it leaves the line for the racer's side

        //locked on, it closes on the racer ahead of it to within its own car length
        Place(racer, cop.transform.position + cop.transform.forward * 8, cop.transform.rotation, cop.GetCarInputs().GetCarSpeed());
        float closest = float.MaxValue;
        for (int i = 0; i < 500; i++)
        {
            Host.Frame();
            // Over 500 frames, the closest centre-to-centre distance must come within the cop's
            // own car depth.
            closest = Mathf.Min(closest, Vector3.Distance(cop.GetCenter().position, racer.GetCenter().position));
        }
        Assert.InRange(closest, 0, cop.GetCarDepth());
    }

    [Fact]
    public void HudShowsPositionLapAndLapTimeAndTheEndOfRaceStandingsEveryDriverInOrder()
    {
        RaceScene.Build(new RaceScene.Options());
        UnityEngine.Random.InitState(1);
        Host.Play();
        IRDSStatistics stats = RaceScene.Statistics;
        List<string> hints = new List<string>();
        for (int i = 0; i < 150; i++)
        {
            Host.Frame();
            // Each distinct hint text is kept once, in the order first seen, so the countdown must
            // show 3, 2 and 1 and nothing else before the start.
            if (RaceScene.Camera.HintText.enabled && !hints.Contains(RaceScene.Camera.HintText.text))
                hints.Add(RaceScene.Camera.HintText.text);
        }
        Assert.Equal(new[] { "3", "2", "1" }, hints);
        RaceScene.Camera.changeTarget(stats.GetAllDrivers()[1].GetCarInputs().GetInstanceID());
        Host.RunSeconds(0.5f);
        // With the camera on the second driver, the HUD reads place over drivers and lap over
        // laps.
        Assert.Equal("2/4", stats.PositionValueText.text);
        Assert.Equal("1/2", stats.LapValueText.text);
        Host.RunSeconds(1);
        Assert.True(IRDSStatistics.GetCanRace());
        Assert.Equal("Race!", RaceScene.Camera.HintText.text);
        Assert.Matches(@"^Lap time: 00:00:\d{3}$", stats.LapTimeText.text);
        //the minimap: an icon a driver, placed along the map by its waypoint, the current car's the larger
        GUITexture[] icons = stats.GetComponentsInChildren<GUITexture>().Where(t => t.name.StartsWith("Driver#")).OrderBy(t => int.Parse(t.name.Substring(7))).ToArray();
        Assert.Equal(4, icons.Length);
        Assert.All(icons, i => Assert.True(i.enabled));
        float[] widths = icons.Select(i => i.pixelInset.width).ToArray();
        Assert.Single(widths, w => w == widths.Max());
        // One icon, the current car's, is the widest, and the widest over the narrowest equals
        // currentCarIconSize over IconSize.
        Assert.Equal(stats.currentCarIconSize / stats.IconSize, widths.Max() / widths.Min(), 2);

        for (int i = 0; i < 150 && !stats.GetAllDrivers().All(c => c.GetEndRace()); i++)
            Host.RunSeconds(1);
        Host.RunSeconds(0.3f);

        IRDSCarControllerAI[] standings = stats.GetAllDrivers();
        Assert.All(standings, c => Assert.True(c.GetEndRace()));
        string[] texts = StandingsTexts();
        Assert.Equal(4, texts.Length);
        for (int i = 0; i < standings.Length; i++)
            Assert.Equal((i + 1) + ".  " + standings[i].driverName, texts[i]);
        // Finishing order goes by total time, which never decreases down the standings.
        for (int i = 1; i < standings.Length; i++)
            Assert.True(standings[i - 1].GetTotalTime() <= standings[i].GetTotalTime());

        stats.MinimapTexture = null;//the minimap turned off and on again with no texture for it
        stats.SetMiniMapsActive(false);
        stats.SetMiniMapsActive(true);
        // This frame must run without an exception once the minimap texture is gone.
        Host.Frame();
    }

    [Fact]
    public void ManualStartWaitsForStartTheRace()
    {
        RaceScene.Build(new RaceScene.Options());
        RaceScene.LevelLoad.startRaceManually = true;
        Host.Play();
        // With a manual start the countdown does not run, so the race still can't start after 6 s.
        Host.RunSeconds(6);
        Assert.False(IRDSStatistics.GetCanRace());

        RaceScene.Statistics.StartTheRace();
        // After StartTheRace, the countdown must end within 4 s.
        Host.RunSeconds(4);
        Assert.True(IRDSStatistics.GetCanRace());
    }
}
