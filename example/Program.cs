using System;
using UnityEngine;

// The start: builds the race scene a Unity user would have made in the editor, plays it, and prints what the race
// shows once a simulated second (the camera's hint text, the current car's position, lap and lap time), then the
// standings. Optional arguments: the race mode (IRDSManager.RaceModes), Circuit by default; "Cops" for the menu's cop
// mode (one AI car a cop); "ByTime" for last man standing by time.
public static class Program
{
    const float MaxSeconds = 300;

    public static int Main(string[] args)
    {
        RaceScene.Options options = new RaceScene.Options();
        bool cops = Array.Exists(args, a => a.Equals("Cops", StringComparison.OrdinalIgnoreCase));
        bool byTime = Array.Exists(args, a => a.Equals("ByTime", StringComparison.OrdinalIgnoreCase));
        string mode = Array.Find(args, a => !a.Equals("Cops", StringComparison.OrdinalIgnoreCase) && !a.Equals("ByTime", StringComparison.OrdinalIgnoreCase));
        if (mode != null)
            options.mode = (IRDSManager.RaceModes)Enum.Parse(typeof(IRDSManager.RaceModes), mode, true);
        RaceScene.Build(options);
        RaceScene.LevelLoad.activateCopMode = cops;
        RaceScene.LevelLoad.numberOfCops = cops ? 1 : 0;
        RaceScene.LevelLoad.lastManStandingIsByTime = byTime;
        UnityEngine.Random.InitState(1);
        Host.Play();

        IRDSStatistics stats = RaceScene.Statistics;
        GUIText hint = RaceScene.Camera.HintText;
        Console.WriteLine("{0} race{1}{2}, {3} laps, {4} cars", RaceScene.Manager.raceModes, RaceScene.Manager.lastManStandingIsByTime ? " by time" : "", cops ? " with cops" : "", stats.DefaultTotalLaps, RaceScene.Manager.OpponentsVar.Count);
        Console.WriteLine("{0,5}  {1,-8} {2,-12} {3,-9} {4,-6} {5}", "time", "hint", "car", "position", "lap", "lap time");
        int framesPerSecond = Mathf.RoundToInt(1 / Time.fixedDeltaTime);
        for (int second = 1; second <= MaxSeconds; second++)
        {
            Host.RunFrames(framesPerSecond);
            IRDSCarControllerAI current = IRDSStatistics.GetCurrentCar();
            Console.WriteLine("{0,4}s  {1,-8} {2,-12} {3,-9} {4,-6} {5}", second, Shown(hint), current != null ? current.driverName : "-", Shown(stats.PositionValueText), Shown(stats.LapValueText), Shown(stats.LapTimeText));
            if (AllFinished())
                break;
        }

        Console.WriteLine("Standings:");
        foreach (IRDSCarControllerAI car in stats.GetAllDrivers())
            Console.WriteLine("  {0}. {1,-14} laps {2}  total time {3,7:0.00} s  finished {4}{5}", car.racePosition, car.driverName, car.GetLap(), car.GetTotalTime(), car.GetEndRace(), ModeShown(car));
        return 0;
    }

    // What the mode adds to a driver's standing: out of last man standing, the flag, speed trap points, a cop.
    static string ModeShown(IRDSCarControllerAI car)
    {
        IRDSManager.RaceModes mode = RaceScene.Manager.raceModes;
        string shown = mode == IRDSManager.RaceModes.LastManStanding && car.GetEndRace() && car.racePosition > 1 ? "  DQ" : "";
        shown += mode == IRDSManager.RaceModes.CaptureTheFlag && car.haveTheFlag ? "  flag" : "";
        shown += mode == IRDSManager.RaceModes.SpeedTrap ? string.Format("  speed trap {0:0} km/h", car.speedTrapPoints * 3.6f) : "";
        shown += mode == IRDSManager.RaceModes.CheckPoints ? string.Format("  checkpoint time left {0:0.0} s", car.checkPointTimeLeft) : "";
        return shown + (car.copMode ? "  cop" : "");
    }

    static string Shown(GUIText text)
    {
        return text != null && text.enabled && !string.IsNullOrEmpty(text.text) ? text.text : "-";
    }

    static bool AllFinished()
    {
        foreach (IRDSCarControllerAI car in RaceScene.Manager.OpponentsVar)
            if (car != null && !car.hitObject && !car.GetEndRace())
                return false;
        return RaceScene.Manager.OpponentsVar.Count > 0;
    }
}
