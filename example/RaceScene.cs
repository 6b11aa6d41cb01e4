using System.Collections.Generic;
using UnityEngine;

// What a Unity user holds for a race, built in edit mode as the editor holds it: the race scene (the IRDSManager
// object with its racing line, track limits, pit lane, grid, statistics and camera; the ground; the menu's
// IRDSLevelLoadVariables) and the project's Resources (car prefabs, effects). Then the track data are processed as
// the editor does when the IRDSManager object is selected. The race itself runs through src/ once Host.Play() is called.
public static class RaceScene
{
    // The choices that differ from one race to the next: the menu's, and what the scene holds for them.
    public class Options
    {
        public IRDSManager.RaceModes mode = IRDSManager.RaceModes.Circuit;
        public int aiCars = 3;
        public int laps = 2;
        public bool aiDemo = true;//the AI drives the player's car too
        public List<DriversSettings> extraDriversSettings = new List<DriversSettings>();//after the default entry
        public string[] cars = { "Coupe" };//car prefabs, each registered as Resources "Cars/<name>"; the first is the player's
        public int gridSpots = 4;//at most 6: the pit lane has 6 boxes
        public int checkPoints = -1;//-1: three in CheckPoints and SpeedTrap races, none otherwise
        public bool subTrack;//a sub track (IRDSManager.mainManager): a shorter way through the wide bend, tight where it leaves and rejoins the line
    }

    // The key pieces of the scene last built.
    public static IRDSManager Manager;
    public static IRDSWPManager WaypointManager;
    public static IRDSPlaceCars PlaceCars;
    public static IRDSStatistics Statistics;
    public static IRDSCarCamera Camera;
    public static IRDSLevelLoadVariables LevelLoad;
    public static IRDSSkidmarks Skidmarks;
    public static PhysicMaterial TrackMaterial, GrassMaterial;

    // The circuit: a tight and a wide bend, their centres CentreDistance apart, joined by two straights; driven
    // anticlockwise seen from above (left turns), the main straight first. Waypoint 0 is StartOffset waypoints into it.
    public const float TightRadius = 25, WideRadius = 70, CentreDistance = 250, HalfWidth = 6, PitOffset = 14;
    public const int StraightSegments = 20, WideSegments = 24, TightSegments = 12, StartOffset = 5;
    public const int FirstPitBox = 3, LastPitBox = 8;
    public const float SubTrackTightRadius = 30, SubTrackRadius = 80;
    public const int SubTrackJoin = 4;
    public static readonly string[] DriverNames = { "Ana Lopez", "Ben Okafor", "Chen Wei", "Dora Novak", "Emil Berg", "Farah Haddad", "Goro Sato" };

    public static GameObject Build() { return Build(new Options()); }

    // A new editor session holding the race scene and the project's Resources; returns the IRDSManager object.
    public static GameObject Build(Options options)
    {
        Host.Reset();
        TrackMaterial = new PhysicMaterial { name = "Track", dynamicFriction = 1 };
        GrassMaterial = new PhysicMaterial { name = "Grass", dynamicFriction = 0.6f };

        //the project: car prefabs and effects
        List<string> carPaths = new List<string>();
        foreach (string car in options.cars)
        {
            Resources.Add("Cars/" + car, BuildCar(car));
            carPaths.Add("Cars/" + car);
        }
        GameObject backFire = new GameObject("BackFireParticles");
        backFire.AddComponent<ParticleSystem>();
        Resources.Add("Efectos/BackFireParticles", backFire);
        GameObject flag = new GameObject("Flag");
        Resources.Add("Flag", flag);

        //the track's centre line, which is the racing line here
        Vector3 straightStart, straightDir;
        float straightLength;
        List<Vector3> line = CentreLine(out straightStart, out straightDir, out straightLength);
        Vector3 right = Vector3.Cross(Vector3.up, straightDir);

        GameObject root = new GameObject("IRDSManager");
        Manager = root.AddComponent<IRDSManager>();
        Manager.raceModes = options.mode;
        Manager.ManagerObject = root;
        Transform r = root.transform;

        GameObject racingLine = Child("RacingLine", r);
        GameObject limitRight = Child("trackLimitRight", r);
        GameObject limitLeft = Child("trackLimitLeft", r);
        GameObject track = new GameObject("Track");
        for (int i = 0; i < line.Count; i++)
        {
            Vector3 next = line[(i + 1) % line.Count], forward = next - line[i];
            GameObject waypoint = Point("WP" + i.ToString("00"), racingLine.transform, line[i], forward);
            waypoint.AddComponent<IRDSSpeedLimits>();
            Point("R" + i.ToString("00"), limitRight.transform, line[i] + waypoint.transform.right * HalfWidth, forward);
            Point("L" + i.ToString("00"), limitLeft.transform, line[i] - waypoint.transform.right * HalfWidth, forward);
            Surface("Surface" + i.ToString("00"), track.transform, line[i], next, HalfWidth + 0.5f);
        }
        Child("RacingLineRenderer", r).AddComponent<IRDSraceLineRenderer>();

        //the pit lane, inside the main straight: it leaves the line, runs PitOffset metres inside it and rejoins
        GameObject pitLine = Child("PitLine_Track", r);
        float[,] pit = { { 8, 3 }, { 28, 10 }, { 48, PitOffset }, { 68, PitOffset }, { 88, PitOffset }, { 108, PitOffset }, { 128, PitOffset }, { 148, PitOffset }, { 168, PitOffset }, { 188, PitOffset }, { 208, 10 }, { 228, 3 } };
        Vector3 last = Vector3.zero;
        for (int i = 0; i < pit.GetLength(0); i++)
        {
            Vector3 p = straightStart + straightDir * pit[i, 0] - right * pit[i, 1];
            Vector3 nextPit = i + 1 < pit.GetLength(0) ? straightStart + straightDir * pit[i + 1, 0] - right * pit[i + 1, 1] : p + straightDir;
            Point("Pit" + i.ToString("00"), pitLine.transform, p, nextPit - p);
            if (i > 0)
                Surface("PitSurface" + i.ToString("00"), track.transform, last, p, 4);
            last = p;
        }

        if (options.subTrack)
            SubTrack(r, track.transform, line);

        //the grid behind waypoint 0, staggered, facing along the line
        GameObject grid = Child("Grid", r);
        for (int i = 0; i < options.gridSpots; i++)
            Point("GridPos" + (i + 1), grid.transform, line[0] - straightDir * 8 * (i + 1) + right * (i % 2 == 0 ? -2.5f : 2.5f) + Vector3.up * 0.1f, straightDir);

        //the ground beside the track, a little lower so that the track wins where they overlap
        GameObject grass = new GameObject("Grass");
        grass.transform.position = new Vector3(0, -0.05f, CentreDistance / 2);
        BoxCollider grassBox = grass.AddComponent<BoxCollider>();
        grassBox.center = new Vector3(0, -0.5f, 0);
        grassBox.size = new Vector3(2000, 1, 2000);
        grassBox.sharedMaterial = GrassMaterial;

        //the road camera's positions, outside the track
        GameObject roadCamera = new GameObject("RoadCamera_Pos");
        for (int i = 0; i < line.Count; i += 10)
        {
            Transform waypoint = racingLine.transform.GetChild(i);
            Point("RoadCamera" + i.ToString("00"), roadCamera.transform, line[i] + waypoint.right * (HalfWidth + 10) + Vector3.up * 4, waypoint.forward);
        }

        //checkpoints (and speed traps) across the track
        int checkPointCount = options.checkPoints >= 0 ? options.checkPoints : (options.mode == IRDSManager.RaceModes.CheckPoints || options.mode == IRDSManager.RaceModes.SpeedTrap ? 3 : 0);
        GameObject checkPointsContainer = null;
        List<IRDSCheckPoints> checkPoints = new List<IRDSCheckPoints>();
        if (checkPointCount > 0)
        {
            checkPointsContainer = Child("CheckPoints", r);
            for (int i = 0; i < checkPointCount; i++)
            {
                int waypointIndex = (i + 1) * line.Count / (checkPointCount + 1);
                Transform waypoint = racingLine.transform.GetChild(waypointIndex);
                GameObject g = Point("CheckPoint" + i, checkPointsContainer.transform, waypoint.position, waypoint.forward);
                IRDSCheckPoints checkPoint = g.AddComponent<IRDSCheckPoints>();
                checkPoint.myCheckPointNumber = i;
                checkPoint.myCheckPointWaypoint = waypointIndex;
                checkPoint.thisCollider = g.AddComponent<BoxCollider>();
                checkPoint.thisCollider.center = new Vector3(0, 2, 0);
                checkPoint.thisCollider.size = new Vector3(2 * HalfWidth + 2, 4, 6);
                checkPoint.thisCollider.isTrigger = true;//the wheels do not stand on it
                checkPoints.Add(checkPoint);
            }
        }

        //the track data and the race's placing of cars
        GameObject waypointManager = Child("WaypointManager", r);
        WaypointManager = waypointManager.AddComponent<IRDSWPManager>();
        WaypointManager.manager = Manager;
        WaypointManager.racingLine = racingLine;
        WaypointManager.trackLimitRight = limitRight;
        WaypointManager.trackLimitLeft = limitLeft;
        WaypointManager.pitLine = pitLine;
        WaypointManager.hasPitLane = true;
        WaypointManager.drawSegmentLines = true;
        WaypointManager.pitMaxSpeed = 16;
        WaypointManager.mainTrackStartWaypoint = FirstPitBox;
        WaypointManager.mainTrackEndWaypointCount = LastPitBox;
        WaypointManager.trackSegmentCount = 3;
        WaypointManager.checkPoints = checkPoints;
        WaypointManager.checkPointsContainer = checkPointsContainer;
        PlaceCars = waypointManager.AddComponent<IRDSPlaceCars>();
        PlaceCars.GridRoot = grid.transform;
        Manager.WaypointManager = WaypointManager;

        //standings and HUD
        GameObject statistics = Child("Statistics", r);
        Statistics = statistics.AddComponent<IRDSStatistics>();
        Statistics.DefaultTotalLaps = options.laps;
        Statistics.PositionLabelText = Text("PositionLabel", statistics.transform, "Position");
        Statistics.PositionValueText = Text("PositionValue", statistics.transform, "");
        Statistics.LapLabelText = Text("LapLabel", statistics.transform, "Lap");
        Statistics.LapValueText = Text("LapValue", statistics.transform, "");
        Statistics.LapTimeText = Text("LapTime", statistics.transform, "");
        Statistics.MinimapTexture = Child("Minimap", statistics.transform).AddComponent<GUITexture>();
        Statistics.PositionLabelFontSize = Statistics.LapLabelFontSize = Statistics.LapTimeFontSize = 20;
        Statistics.PositionValueFontSize = Statistics.LapValueFontSize = 30;
        Statistics.StatsFontSize = 16;
        Statistics.PositionLabelOffset = new Vector2(0.02f, 0.95f);
        Statistics.PositionValueOffset = new Vector2(0.12f, 0.95f);
        Statistics.LapLabelOffset = new Vector2(0.02f, 0.9f);
        Statistics.LapValueOffset = new Vector2(0.12f, 0.9f);
        Statistics.LapTimeOffset = new Vector2(0.02f, 0.85f);
        Statistics.MinimapLeftScale = Statistics.MinimapTopScale = 1;//the minimap in the top right corner
        Statistics.StatsEndScaleX = 0.8f;//the standings below it
        Statistics.StatsEndScaleY = 0.75f;
        Manager.RaceStatistics = Statistics;

        //the surfaces the wheels read
        Skidmarks = Child("Skidmarks", r).AddComponent<IRDSSkidmarks>();
        Skidmarks.trackPhysicMaterial.physicsMaterials = TrackMaterial;
        Skidmarks.grassPhysicMaterial.physicsMaterials = GrassMaterial;
        Skidmarks.grassPhysicMaterial.bumpFactor = 0.02f;
        Skidmarks.grassPhysicMaterial.rollingResistCoef = 0.05f;
        Skidmarks.grassPhysicMaterial.sinkFactor = 0.01f;

        //the race camera, above the start
        GameObject camera = Child("RaceCamera", r);
        camera.transform.position = line[0] + new Vector3(0, 10, 0) - straightDir * 20;
        camera.transform.forward = straightDir;
        camera.AddComponent<Camera>();
        Camera = camera.AddComponent<IRDSCarCamera>();
        Camera.HintText = Text("HintText", r, "");

        //the menu's choices, carried into the race
        LevelLoad = new GameObject("LevelLoadVariables").AddComponent<IRDSLevelLoadVariables>();
        LevelLoad.raceModes = options.mode;
        LevelLoad.numberOfAiCars = options.aiCars;
        LevelLoad.laps = options.laps;
        LevelLoad.AIcarDemo = options.aiDemo;
        LevelLoad.initialPreviewOnRace = false;
        LevelLoad.playerName = "Player";
        LevelLoad.driversNames = (string[])DriverNames.Clone();
        LevelLoad.selectedCar = options.cars[0];
        LevelLoad.carsFolders = new[] { "Cars" };
        IRDSLevelLoadVariables.IRDSCarsPaths paths = new IRDSLevelLoadVariables.IRDSCarsPaths();
        paths.folderName = "Cars";
        paths.preloadedCarsPath = carPaths;
        LevelLoad.preloadedCarsPath.Add(paths);
        //corner speeds within what the example car's tyres hold (about 1.1 g)
        List<DriversSettings> settings = new List<DriversSettings> { new DriversSettings { CorneringSpeedFactorMin = 0.9f, CorneringSpeedFactorMax = 1, speedSteeringFactorMin = 3, speedSteeringFactorMax = 3.5f } };
        settings.AddRange(options.extraDriversSettings);
        LevelLoad.driverSettings = settings.ToArray();
        LevelLoad.automaticGearShifting = true;
        LevelLoad.agresivenessMultiplier = 1.2f;//cops chase at up to 1.2 times their usual speed
        LevelLoad.flag = flag;

        //what the editor does when the IRDSManager object is selected
        WaypointManager.ProcessTrackData();
        return root;
    }

    // The centre line from the start of the main straight; line[0] is StartOffset waypoints into it.
    static List<Vector3> CentreLine(out Vector3 straightStart, out Vector3 straightDir, out float straightLength)
    {
        float a = Mathf.Asin((WideRadius - TightRadius) / CentreDistance);
        Vector3 tight = Vector3.zero, wide = Flat(0, CentreDistance);
        Vector3 outRight = Flat(Mathf.Cos(a), -Mathf.Sin(a)), outLeft = Flat(-Mathf.Cos(a), -Mathf.Sin(a));
        List<Vector3> points = new List<Vector3>();
        straightStart = tight + outRight * TightRadius;
        Vector3 straightEnd = wide + outRight * WideRadius;
        straightLength = (straightEnd - straightStart).magnitude;
        straightDir = (straightEnd - straightStart) / straightLength;
        AddLine(points, straightStart, straightEnd, StraightSegments);
        AddArc(points, wide, WideRadius, -a, Mathf.PI + a, WideSegments);
        AddLine(points, wide + outLeft * WideRadius, tight + outLeft * TightRadius, StraightSegments);
        AddArc(points, tight, TightRadius, Mathf.PI + a, 2 * Mathf.PI - a, TightSegments);
        List<Vector3> line = points.GetRange(StartOffset, points.Count - StartOffset);
        line.AddRange(points.GetRange(0, StartOffset));
        return line;
    }

    // The sub track, a shorter way through the wide bend: from the racing line's waypoint where the bend begins, a left
    // bend of SubTrackTightRadius inside the wide bend, a gentler one of SubTrackRadius round it and another of
    // SubTrackTightRadius back onto the line where the bend ends, each running into the next without a kink; then it
    // follows the line for SubTrackJoin waypoints, so that a car is back on the line when Nav takes it back to the line
    // (a look-ahead before the sub track's end).
    static void SubTrack(Transform root, Transform track, List<Vector3> mainLine)
    {
        //the wide bend turns from -a to PI + a round its centre; the tight bends' circles touch its circle inside where it
        //begins and ends, and the middle bend's circle, centred on the line between the wide and the tight bend's centres, touches theirs round them
        float a = Mathf.Asin((WideRadius - TightRadius) / CentreDistance), inset = WideRadius - SubTrackTightRadius;
        Vector3 wide = Flat(0, CentreDistance), tightIn = wide + Flat(Mathf.Cos(a), -Mathf.Sin(a)) * inset, tightOut = wide + Flat(-Mathf.Cos(a), -Mathf.Sin(a)) * inset;
        Vector3 middle = wide - Flat(0, inset * Mathf.Sin(a) + Mathf.Sqrt(Sqr(SubTrackRadius - SubTrackTightRadius) - Sqr(inset * Mathf.Cos(a))));
        float joint = Mathf.Atan2((tightIn - middle).z, (tightIn - middle).x);
        int end = StraightSegments - StartOffset + WideSegments;//the line's waypoint where the wide bend ends
        List<Vector3> line = new List<Vector3>();
        AddArc(line, tightIn, SubTrackTightRadius, -a, joint, 6);
        AddArc(line, middle, SubTrackRadius, joint, Mathf.PI - joint, 14);
        AddArc(line, tightOut, SubTrackTightRadius, Mathf.PI - joint, Mathf.PI + a, 6);
        line.AddRange(mainLine.GetRange(end, SubTrackJoin + 1));
        Vector3 after = mainLine[end + SubTrackJoin + 1];

        Transform subTrack = Child("SubTrack", root).transform;
        IRDSManager.IRDSSubTrackData data = new IRDSManager.IRDSSubTrackData();
        data.subTrackContainer = subTrack.gameObject;
        data.racingLine = Child("RacingLine", subTrack);
        data.trackRightContainer = Child("trackLimitRight", subTrack);
        data.trackLeftContainer = Child("trackLimitLeft", subTrack);
        for (int i = 0; i < line.Count; i++)
        {
            Vector3 next = i + 1 < line.Count ? line[i + 1] : after;
            GameObject waypoint = Point("SubWP" + i.ToString("00"), data.racingLine.transform, line[i], next - line[i]);
            waypoint.AddComponent<IRDSSpeedLimits>();
            Point("SubR" + i.ToString("00"), data.trackRightContainer.transform, line[i] + waypoint.transform.right * HalfWidth, next - line[i]);
            Point("SubL" + i.ToString("00"), data.trackLeftContainer.transform, line[i] - waypoint.transform.right * HalfWidth, next - line[i]);
            if (i + 1 < line.Count)
                Surface("SubSurface" + i.ToString("00"), track, line[i], next, HalfWidth + 0.5f);
        }
        Manager.mainManager.Add(data);
    }

    static float Sqr(float x) { return x * x; }

    static Vector3 Flat(float x, float z) { return new Vector3(x, 0, z); }

    static void AddLine(List<Vector3> points, Vector3 from, Vector3 to, int segments)
    {
        for (int i = 0; i < segments; i++)
            points.Add(from + (to - from) * ((float)i / segments));
    }

    static void AddArc(List<Vector3> points, Vector3 centre, float radius, float from, float to, int segments)
    {
        for (int i = 0; i < segments; i++)
        {
            float angle = from + (to - from) * i / segments;
            points.Add(centre + Flat(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
        }
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        return g;
    }

    static GameObject Point(string name, Transform parent, Vector3 position, Vector3 forward)
    {
        GameObject g = Child(name, parent);
        g.transform.position = position;
        g.transform.forward = forward;
        return g;
    }

    // A piece of track surface from one point to the next (a little longer, so that the pieces close up in the bends).
    static void Surface(string name, Transform parent, Vector3 from, Vector3 to, float halfWidth)
    {
        GameObject g = Point(name, parent, (from + to) / 2, to - from);
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.center = new Vector3(0, -0.5f, 0);
        box.size = new Vector3(2 * halfWidth, 1, (to - from).magnitude + 3);
        box.sharedMaterial = TrackMaterial;
    }

    static GUIText Text(string name, Transform parent, string text)
    {
        GUIText guiText = Child(name, parent).AddComponent<GUIText>();
        guiText.text = text;
        return guiText;
    }

    // A car prefab: a ~300 hp rear-wheel-drive coupe of 1200 kg, some 200 km/h flat out.
    static GameObject BuildCar(string name)
    {
        GameObject car = new GameObject(name);
        Transform t = car.transform;
        Rigidbody body = car.AddComponent<Rigidbody>();
        body.mass = 1200;
        BoxCollider shell = car.AddComponent<BoxCollider>();
        shell.center = new Vector3(0, 0.75f, 0);
        shell.size = new Vector3(1.8f, 0.9f, 4.3f);

        Transform centre = Child("CenterOfMass", t).transform;
        centre.localPosition = new Vector3(0, 0.45f, 0.1f);
        GameObject tank = Child("FuelTank", t);
        tank.transform.localPosition = new Vector3(0, 0.4f, -1.6f);
        Rigidbody fuel = tank.AddComponent<Rigidbody>();
        fuel.mass = 45;
        fuel.isKinematic = true;
        fuel.useGravity = false;
        GameObject shellMesh = Child("Body", t);
        shellMesh.AddComponent<MeshFilter>().mesh = BoxMesh(name + "Body", shell.center, shell.size);
        Child("Exhaust", t).AddComponent<IRDSBackFireFinder>().transform.localPosition = new Vector3(0.45f, 0.35f, -2.2f);

        IRDSWheel[] wheels = { Wheel(t, "FL", -0.78f, 1.35f), Wheel(t, "FR", 0.78f, 1.35f), Wheel(t, "RL", -0.78f, -1.35f), Wheel(t, "RR", 0.78f, -1.35f) };

        IRDSDrivetrain drivetrain = car.AddComponent<IRDSDrivetrain>();
        drivetrain.Wheels = new[] { wheels[2], wheels[3] };
        drivetrain.GearRatios = new[] { -3.4f, 0f, 3.3f, 2.2f, 1.65f, 1.3f, 1.1f };
        drivetrain.FinalDriveRatio = 3.9f;
        drivetrain.MinRpm = 900;
        drivetrain.MaxRpm = 7000;
        drivetrain.MaxTorque = 400;
        drivetrain.TorqueRpm = 4500;
        drivetrain.MaxPower = 224000;
        drivetrain.PowerRpm = 6200;
        drivetrain.TurboPsi = 0;
        drivetrain.Automatic = true;
        drivetrain.FuelTankTransform = tank.transform;
        drivetrain.fuelTankBody = fuel;

        IRDSCarControllInput input = car.AddComponent<IRDSCarControllInput>();
        input.Wheels = wheels;
        input.centerOfMassTransform = centre;
        input.startEngine = true;//the AI cars' engines start with the race; Place sets the player's from the menu
        car.AddComponent<IRDSPlayerControls>();
        car.AddComponent<IRDSCarControllerAI>().corneringSpeedFactor = 0.95f;//the prefab's own driving, for a car the menu does not set (an obstacle): within its tyres' grip
        car.AddComponent<IRDSNavigateTWaypoints>();
        car.AddComponent<IRDSCarVisuals>().VisualSteeringMaxAngle = 270;
        //blank placeholders for the missing sound art: silent clips of a usual length
        IRDSSoundController sound = car.AddComponent<IRDSSoundController>();
        sound.engineClip = Clip("Engine", 1);
        sound.skidClip = Clip("Skid", 1);
        sound.turboClip = Clip("Turbo", 1);
        sound.blowOffValveClip = Clip("BlowOffValve", 0.5f);
        sound.gearsClip = Clip("Gears", 0.3f);
        sound.gravelClip = Clip("Gravel", 1);
        sound.crashClip = Clip("Crash", 0.2f);
        sound.crashHardClip = Clip("CrashHard", 0.2f);
        sound.backFireClip = Clip("BackFire", 0.3f);
        sound.startEngine = Clip("StartEngine", 0.8f);
        sound.tireBump = Clip("TireBump", 0.2f);
        sound.wind = Clip("Wind", 1);
        sound.breakSound = Clip("Brake", 1);
        sound.grass = Clip("Grass", 1);
        sound.scratch = Clip("Scratch", 1);
        sound.policeSiren = Clip("PoliceSiren", 1);
        car.AddComponent<IRDSCarDamage>().optionalMeshRoot = shellMesh.transform;

        View(t, "ExteriorViewFar", new Vector3(0, 1.5f, 0), 2.2f, 6.5f);
        View(t, "ExteriorViewNear", new Vector3(0, 1.3f, 0), 1.7f, 4.8f);
        View(t, "Hood", new Vector3(0, 1.25f, 0.6f), 0, 0);
        View(t, "Driver", new Vector3(-0.35f, 1.15f, -0.1f), 0, 0);
        return car;
    }

    static IRDSWheel Wheel(Transform car, string position, float x, float z)
    {
        bool front = z > 0;
        GameObject g = Child("Wheel" + position, car);
        g.transform.localPosition = new Vector3(x, 0.5f, z);
        IRDSWheel wheel = g.AddComponent<IRDSWheel>();
        wheel.WheelPosition = position;
        wheel.Radius = 0.33f;
        wheel.SuspensionTravel = 0.2f;
        wheel.MaxSteeringAngle = front ? 30 : 0;
        wheel.BrakeFrictionTorque = front ? 2500 : 1500;
        wheel.HandBrakeFrictionTorque = front ? 0 : 2500;
        wheel.Grip = 1.4f;
        wheel.TireModel = Child("Tyre" + position, g.transform);
        wheel.CaliperModel = Child("Caliper" + position, g.transform);
        return wheel;
    }

    static AudioClip Clip(string name, float length)
    {
        AudioClip clip = new AudioClip(length);
        clip.name = name;
        return clip;
    }

    static void View(Transform car, string name, Vector3 localPosition, float height, float distance)
    {
        GameObject g = Child(name, car);
        g.transform.localPosition = localPosition;
        IRDSCameraPosition view = g.AddComponent<IRDSCameraPosition>();
        view.Height = height;
        view.Distance = distance;
        view.HeightDamping = 3;
        view.RotationDamping = 3;
        view.fieldOfView = 60;
    }

    static Mesh BoxMesh(string name, Vector3 centre, Vector3 size)
    {
        Mesh mesh = new Mesh();
        mesh.name = name;
        Vector3[] vertices = new Vector3[8];
        for (int i = 0; i < 8; i++)
            vertices[i] = centre + new Vector3(((i & 1) == 0 ? -0.5f : 0.5f) * size.x, ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
        mesh.vertices = vertices;
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        return mesh;
    }
}
