using System;
using UnityEngine;

// The start: builds the race scene a Unity user would have made in the editor, plays it, and prints what the race
// shows once a simulated second (the camera's hint text, the current car's position, lap and lap time), then the
// standings. Optional argument: the race mode (IRDSManager.RaceModes), Circuit by default.
public static class Program
{
    const float MaxSeconds = 300;

    public static int Main(string[] args)
    {
        RaceScene.Options options = new RaceScene.Options();
        if (args.Length > 0)
            options.mode = (IRDSManager.RaceModes)Enum.Parse(typeof(IRDSManager.RaceModes), args[0], true);
        RaceScene.Build(options);
        UnityEngine.Random.InitState(1);
        Host.Play();

        IRDSStatistics stats = RaceScene.Statistics;
        GUIText hint = RaceScene.Camera.HintText;
        Console.WriteLine("{0} race, {1} laps, {2} cars", RaceScene.Manager.raceModes, stats.DefaultTotalLaps, RaceScene.Manager.OpponentsVar.Count);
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
            Console.WriteLine("  {0}. {1,-14} laps {2}  total time {3,7:0.00} s  finished {4}", car.racePosition, car.driverName, car.GetLap(), car.GetTotalTime(), car.GetEndRace());
        return 0;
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
