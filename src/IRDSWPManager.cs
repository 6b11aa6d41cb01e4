/*
 * Builds and holds the track model: an ordered racing line, left and right limit points, and an
 * optional pit lane and sub-track lines, each read from the children of named or assigned
 * containers. In the editor, ProcessTrackData walks each closed line once. It tags every waypoint
 * as a right bend, left bend or straight, and stores per-waypoint distance from start, curve
 * radius, hill radius, bank angle and nearest limit-point indices in serialized arrays. For each
 * sub track it also finds where the sub track leaves and rejoins its parent line, and stores the
 * harmonic-mean radii of both. At run time Awake copies those arrays and lists into static fields,
 * which the static getters expose to other scripts, and pauses the editor if the processing step
 * was never run. OnDrawGizmos draws the lines in the scene view, colours racing-line segments by
 * radius and switches waypoint marker meshes when edit mode toggles.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IRDSWPManager : MonoBehaviour {

    /// <summary>
    /// Reads the static copy made in Awake, so it returns 0 until some manager's Awake has run.
    /// </summary>
    public static float GetPitMaxSpeed()
    {
        return pitMaxSpeedStatic;
    }
    public int GetNumsegments()
    {
        return numsegments;
    }

    public static float defaultSpeedLimit = 25;

    /// <summary>
    /// Returns the shared static list itself, not a copy; it is null until Awake or
    /// ProcessTrackData assigns it.
    /// </summary>
    public static List<Transform> GetWaypointsList()
    {
        return mainWaypoints;
    }

    public static List<Transform> GetWaypointsPitsList()
    {
        return pitWaypoints;
    }
    [HideInInspector]
    public bool
        drawSegmentLines = true,
        hasPitLane = true;

    /// <summary>
    /// After ProcessTrackData with a pit lane of two or more waypoints, segmentTotal holds the
    /// index of the racing waypoint nearest the pit lane's first point, maxSpeedLimit the one
    /// nearest its last point, and minSpeedLimit the pit waypoint count; numsegments is the racing
    /// waypoint count.
    /// </summary>
    [HideInInspector]
    public int
        numsegments = 1000,
        segmentTotal = 1990,
        maxSpeedLimit = 60,
        minSpeedLimit = 25;

    [HideInInspector]
    public float
        pitSpeedFactor = 1.5f,
        pitMaxSpeed = 10;

    [HideInInspector]
    public int trackSegmentCount = 25;

    /// <summary>
    /// Per-waypoint results of ProcessTrackData, indexed like waypointsSerialized: cumulative
    /// distance from waypoint 0, curve radius and hill radius; radiusPit1 is indexed like the pit
    /// waypoints instead.
    /// </summary>
    public float[] SegmentDistanceFromStart1,
        radius1,
        radiusHill1,
        radiusPit1;

    /// <summary>
    /// Cleared only by ProcessTrackData; while it is still set, Awake logs an error and pauses the
    /// editor.
    /// </summary>
    public bool dataNotProcessed = true;

    /// <summary>
    /// Roll of each racing waypoint in degrees, mapped into the range -180 to 180.
    /// </summary>
    public float[] bankedAngle1;


    /// <summary>
    /// The order of these lists defines the index used by every per-waypoint array; Awake rebuilds
    /// a list from the scene only when it is null or holds fewer than two entries.
    /// </summary>
    [HideInInspector]
    public List<Transform> waypointsSerialized = new List<Transform>();
    [HideInInspector]
    public List<Transform> waypointsRightSerialized = new List<Transform>();
    [HideInInspector]
    public List<Transform> waypointsLeftSerialized = new List<Transform>();
    [HideInInspector]
    public List<Transform> waypointsPitsSerialized = new List<Transform>();

    /// <summary>
    /// For each racing waypoint, the index of the nearest point in waypointsLeftSerialized and
    /// waypointsRightSerialized.
    /// </summary>
    public int[] currentWaypointLeft1,
        currentWaypointRight1;

    static public Vector3 defaultOffset,
        cachedOffset;
    public bool processAllData,
        copModeActive = false;

    public Transform[] additionalWaypointContainers;

    public bool
        hasCustomSegments,
        drawAllSegments;
    [HideInInspector]
    public int mainTrackInitialWaypoint,
        mainTrackEndWaypoint;
    [HideInInspector]
    public int mainTrackStartWaypoint,
        mainTrackEndWaypointCount;

    [HideInInspector]  public bool isMainTrack;
    [HideInInspector]  public int myMainTrackInitial, myMainTrackEnd;


    /// <summary>
    /// Static mirrors set by Awake, so other scripts can read the track without a reference to this
    /// component; because they are static, they hold the data of the last manager to run Awake.
    /// </summary>
    public static List<Transform> mainWaypoints,
                                  trackLimitRightPoints,
                                  trackLimitLeftPoints,
                                  pitWaypoints;

    private Vector3[] waypointPositions;

    public static float[] segmentDistanceFromStart;
    public static int[] segmentCounts;
    public static bool[] segmentIsSet;
    /// <summary>
    /// Scratch arrays reallocated by every GetRadiusOfLine call, so they hold the values of the
    /// last line processed.
    /// </summary>
    public static float[] segmentCurveDistances;
    public static float[] trackRadiusStatic;
    public static float[] trackRadius;
    public static float[] hillRadius;
    public static float[] pitRadius;
    public static string[] segmentTypes;
    public static float[] bankedAngles;

    public static float[] segmentStraightDistance,
                        hillDistanceAccumulator,
                        hillSegmentDistance,
                        trackRadiusCache;

    public static int[] segmentCountsCache,
                        currentWaypointLeftStatic,
                        currentWaypointRightStatic;

    public static int mainTrackStartStatic,
                      mainTrackEndStatic;
    public static float pitMaxSpeedStatic;
    public static int trackSegmentCountStatic;
    public static int segmentTotalStatic;
    public static int maxSpeedLimitStatic;
    public static int minSpeedLimitStatic;
    public static float pitSpeedFactorStatic;

    public Mesh pitMesh;
    public Material pitMaterial;
    public bool editModeActive;
    public float gizmoSphereSize;

    /// <summary>
    /// Edit mode seen by the previous gizmo pass; when it differs from editModeActive,
    /// activateMeshWaypoints switches the marker meshes once.
    /// </summary>
    private bool previouseditMode;


    public GameObject extraWaypointRoot,
                        redWaypointRoot,
                        greenWaypointRoot,
                        centerLineRoot,
                        outerLineRoot,
                        blueWaypointRoot;

    public GameObject
                        trackCenter,
                        racingLine,
                        trackLimitRight,
                        trackLimitLeft,
                        pitLine;

    public IRDSManager manager;

    [SerializeField]
    public List<IRDSCheckPoints> checkPoints = new List<IRDSCheckPoints>();

    public GameObject checkPointsContainer;

    public GameObject defaultCheckPointModel;
    //added for dnfLayer feature
    public bool dnfCarsOnOtherLayer = false;

    public LayerMask dnfLayer = 0;
    //end for dnfLayerFeature

    void Awake()
    {
        // Debug.Break pauses the editor only at the end of the frame, so the rest of Awake still
        // runs.
        if (dataNotProcessed)
        {
            Debug.LogError("Track Waypoints Data has not been pre-processed! Please go to the herarchy view and select the IRDSManager object on the scene, this would process all the track data");
            Debug.Break();
        }
        // The processed arrays are published by reference, not copied, so the statics and the
        // serialized fields are the same arrays.
        segmentDistanceFromStart = SegmentDistanceFromStart1;
        trackRadius = radius1;
        hillRadius = radiusHill1;
        pitRadius = radiusPit1;
        currentWaypointLeftStatic = currentWaypointLeft1;
        currentWaypointRightStatic = currentWaypointRight1;
        bankedAngles = bankedAngle1;
        mainTrackStartStatic = mainTrackStartWaypoint;
        mainTrackEndStatic = mainTrackEndWaypointCount;
        pitMaxSpeedStatic = pitMaxSpeed;
        segmentTotalStatic = segmentTotal;
        trackSegmentCountStatic = trackSegmentCount;
        maxSpeedLimitStatic = maxSpeedLimit;
        minSpeedLimitStatic = minSpeedLimit;
        pitSpeedFactorStatic = pitSpeedFactor;
        mainWaypoints = waypointsSerialized;

        // A missing or too short list is rebuilt from the hierarchy; only the list is rebuilt, and
        // the per-waypoint arrays stay as processed.
        if (mainWaypoints == null || mainWaypoints.Count < 2)
            GetWaypoinsInitial();

        trackLimitLeftPoints = waypointsLeftSerialized;
        trackLimitRightPoints = waypointsRightSerialized;

        if (trackLimitLeftPoints == null || trackLimitRightPoints == null || trackLimitRightPoints.Count < 2 || trackLimitLeftPoints.Count < 2)
            GetTrackLimitsInitial();

        // With a pit lane, the pit list is rebuilt the same way when it is null or too short.
        if (hasPitLane)
        {
            pitWaypoints = waypointsPitsSerialized;

            if (pitWaypoints == null || pitWaypoints.Count < 2)
                GetWaypoinsPitsInitial();

            pitMaxSpeedStatic = pitMaxSpeed;
            segmentTotalStatic = segmentTotal;
            maxSpeedLimitStatic = maxSpeedLimit;
            minSpeedLimitStatic = minSpeedLimit;
            pitSpeedFactorStatic = pitSpeedFactor;
        }
    }

    /// <summary>
    /// Looks only for a direct child named "RacingLine" of this object's parent.
    /// GetComponentsInChildren returns the container itself first, so the loop starts at 1 and
    /// keeps its descendants in hierarchy order. The new list also replaces waypointsSerialized, so
    /// both fields refer to one list.
    /// </summary>
    private void GetWaypoinsInitial()
    {
        Transform trackLineContainer = transform.parent.Find("RacingLine");
        if (trackLineContainer == null)
        {
            Debug.LogError("No racing line found, please Add the racing line on IRDSManager Object");
            Debug.Break();
            return;
        }
        Transform[] allWaypoints = trackLineContainer.GetComponentsInChildren<Transform>();
        
        mainWaypoints = new List<Transform>();
        for (int i = 1; i < allWaypoints.Length; i++)
        {
            mainWaypoints.Add(allWaypoints[i].transform);
        }
        waypointsSerialized = mainWaypoints;
    }

    /// <summary>
    /// Same as GetWaypoinsInitial, for the parent's child named "PitLine_Track".
    /// </summary>
    private void GetWaypoinsPitsInitial()
    {
        Transform ptLineContainer = transform.parent.Find("PitLine_Track");
        if (ptLineContainer == null)
        {
            Debug.LogError("No Pit line found, please Add the Pit line on IRDSManager Object");
            Debug.Break();
            return;
        }
        Transform[] allWaypoints = ptLineContainer.GetComponentsInChildren<Transform>();

        pitWaypoints = new List<Transform>();
        for (int i = 1; i < allWaypoints.Length; i++)
        {
            pitWaypoints.Add(allWaypoints[i].transform);
        }
        waypointsPitsSerialized = pitWaypoints;
    }

    /// <summary>
    /// Stores both limit containers and rebuilds their point lists without each container's own
    /// Transform; if the right container is missing, it returns before it looks for the left one.
    /// </summary>
    private void GetTrackLimitsInitial()
    {
        Transform trackLimitR = transform.parent.Find("trackLimitRight");
        if (trackLimitR == null)
        {
            Debug.LogError("No trackLimitRight line found, please Add the racing line on IRDSManager Object");
            Debug.Break();
            return;
        }
        trackLimitRight = trackLimitR.gameObject;

        Transform trackLimitL = transform.parent.Find("trackLimitLeft");
        if (trackLimitL == null)
        {
            Debug.LogError("No trackLimitLeft line found, please Add the racing line on IRDSManager Object");
            Debug.Break();
            return;
        }
        trackLimitLeft = trackLimitL.gameObject;

        trackLimitRightPoints = new List<Transform>();
        trackLimitLeftPoints = new List<Transform>();

        Transform[] allTrackLimitRight = trackLimitRight.GetComponentsInChildren<Transform>();

        for (int i = 1; i < allTrackLimitRight.Length; i++)
        {
            trackLimitRightPoints.Add(allTrackLimitRight[i]);
        }

        Transform[] allTrackLimitLeft = trackLimitLeft.GetComponentsInChildren<Transform>();

        for (int i = 1; i < allTrackLimitLeft.Length; i++)
        {
            trackLimitLeftPoints.Add(allTrackLimitLeft[i]);
        }
        waypointsLeftSerialized = trackLimitLeftPoints;
        waypointsRightSerialized = trackLimitRightPoints;
    }

    //the editor's step (selecting the IRDSManager object on the scene): process all the track data that Awake, Nav and Place read
    public void ProcessTrackData()
    {
        // Every list is rebuilt from the hierarchy before computing, so reordered or added
        // waypoints are picked up; the manager on the root object supplies the sub-track entries
        // below.
        manager = transform.root.GetComponent<IRDSManager>();
        GetWaypoinsInitial();
        GetTrackLimitsInitial();
        ProcessTrackWaypoints(waypointsSerialized, waypointsRightSerialized, waypointsLeftSerialized, out SegmentDistanceFromStart1, out radius1, out radiusHill1, out bankedAngle1, out currentWaypointLeft1, out currentWaypointRight1);
        // Copies the RGT, LFT and STR tags that ProcessTrackWaypoints has just written onto the
        // waypoints.
        numsegments = waypointsSerialized.Count;
        segmentTypes = new string[numsegments];
        for (int i = 0; i < numsegments; i++)
            segmentTypes[i] = waypointsSerialized[i].tag;

        //pit lane: the racing line waypoints where it leaves and rejoins, its number of waypoints and its radius
        if (hasPitLane)
            GetWaypoinsPitsInitial();
        // GetRadiusOfLine reallocates the static scratch arrays, so they now hold the pit lane's
        // values; radius1 was returned earlier as its own array and is kept.
        if (hasPitLane && waypointsPitsSerialized.Count > 1)
        {
            radiusPit1 = GetRadiusOfLine(waypointsPitsSerialized);
            // The pit entry and exit are the racing waypoints nearest the pit lane's first and
            // last points, found without the heading check.
            segmentTotal = GetNearWaytpointTrackLimit(waypointsPitsSerialized[0], waypointsSerialized, false);
            maxSpeedLimit = GetNearWaytpointTrackLimit(waypointsPitsSerialized[waypointsPitsSerialized.Count - 1], waypointsSerialized, false);
            minSpeedLimit = waypointsPitsSerialized.Count;
        }

        //the open sub tracks, each from its own containers
        foreach (IRDSManager.IRDSSubTrackData item in manager.mainManager)
        {
            if (!item.isOpen || !item.racingLine || !item.trackRightContainer || !item.trackLeftContainer)
                continue;
            // Each list starts with its container's own Transform, which RemoveAt(0) drops, so
            // index 0 is the first child.
            item.waypointsSerialized = new List<Transform>(item.racingLine.GetComponentsInChildren<Transform>());
            item.waypointsRightSerialized = new List<Transform>(item.trackRightContainer.GetComponentsInChildren<Transform>());
            item.waypointsLeftSerialized = new List<Transform>(item.trackLeftContainer.GetComponentsInChildren<Transform>());
            item.waypointsSerialized.RemoveAt(0);
            item.waypointsRightSerialized.RemoveAt(0);
            item.waypointsLeftSerialized.RemoveAt(0);
            ProcessTrackWaypoints(item.waypointsSerialized, item.waypointsRightSerialized, item.waypointsLeftSerialized, out item.SegmentDistanceFromStart1, out item.radius1, out item.radiusHill1, out item.bankedAngle1, out item.currentWaypointLeft1, out item.currentWaypointRight1);
            item.numSegments = item.waypointsSerialized.Count;
            //the track it leaves and rejoins: the main track, or the sub track it belongs to (myMainTrackInitial and myMainTrackEnd)
            IRDSManager.IRDSSubTrackData mainTrack = item.myMainTrackInitial > 0 && item.myMainTrackInitial == item.myMainTrackEnd ? manager.mainManager[item.myMainTrackInitial - 1] : null;
            List<Transform> mainLine = mainTrack != null ? mainTrack.waypointsSerialized : waypointsSerialized;
            float[] mainDistance = mainTrack != null ? mainTrack.SegmentDistanceFromStart1 : SegmentDistanceFromStart1, mainRadius = mainTrack != null ? mainTrack.radius1 : radius1;
            //where it leaves and rejoins that track, as the pit lane, unless the scene holds them
            if (item.mainTrackInitialWaypoint == 0 && item.mainTrackEndWaypoint == 0)
            {
                item.mainTrackInitialWaypoint = GetNearWaytpointTrackLimit(item.waypointsSerialized[0], mainLine, false);
                item.mainTrackEndWaypoint = GetNearWaytpointTrackLimit(item.waypointsSerialized[item.numSegments - 1], mainLine, false);
            }
            //its length and mean radius, and those of that track between those waypoints, which the AI chooses by
            //(the harmonic mean: the bends set it, not the straights' near endless radii)
            item.totalSubTrackDisance = item.SegmentDistanceFromStart1[item.numSegments - 1];
            // Distance along the parent line from the leave point to the rejoin point, wrapped by
            // the full lap length, which is the last cumulative distance plus the closing segment.
            // With a lap of 1000, leaving at 900 and rejoining at 100 gives -800, which wraps to
            // 200.
            item.myTotalDistance = Mathf.Repeat(mainDistance[item.mainTrackEndWaypoint] - mainDistance[item.mainTrackInitialWaypoint], mainDistance[mainLine.Count - 1] + Vector3.Distance(mainLine[mainLine.Count - 1].position, mainLine[0].position));
            float inverseSum = 0;
            foreach (float r in item.radius1)
                inverseSum += 1 / r;
            // For example, radii of 50 and 1000 give 2 / (0.02 + 0.001), about 95, where the plain
            // average would be 525.
            item.avarageRadiusForSpeedSubTrack = item.numSegments / inverseSum;
            inverseSum = 0;
            int count = 0;
            // Walks the parent line forward from the leave waypoint, wrapping past its end, up to
            // but not including the rejoin waypoint; count is the number of radii summed.
            for (int i = item.mainTrackInitialWaypoint; i != item.mainTrackEndWaypoint; i = (i + 1) % mainLine.Count, count++)
                inverseSum += 1 / mainRadius[i];
            item.avarageRadiusForSpeedMainTrack = count / inverseSum;
            item.dataNotProcessed = false;
        }
        dataNotProcessed = false;
    }

    /// <summary>
    /// Fills the per-waypoint arrays for one closed line. Neighbours wrap, so the last waypoint
    /// looks ahead to waypoint 0, and waypoint 0 looks back to the last one.
    /// </summary>
    private void ProcessTrackWaypoints(List<Transform> waypoints, List<Transform> waypointsRight, List<Transform> waypointsLeft, out float[] distanceFromStart, out float[] radius, out float[] radiusHill, out float[] bankedAngle, out int[] waypointLeft, out int[] waypointRight)
    {
        int n = waypoints.Count;
        distanceFromStart = new float[n];
        bankedAngle = new float[n];
        waypointLeft = new int[n];
        waypointRight = new int[n];
        radiusHill = null;

        for (int i = 0; i < n; i++)
        {
            //the way the line turns here: the next waypoint seen from the previous one, 0 is straight on
            float angle = GetForwardAngle(waypoints[i > 0 ? i - 1 : n - 1], waypoints[i < n - 1 ? i + 1 : 0]) + 90;
            // More than 1 degree to the right tags a right bend, and more than 1 degree to the
            // left a left bend. A next waypoint at local (0.5, 10) from the previous one is about
            // 2.9 degrees right, so it gets "RGT". The tag is written onto the Transform, so these
            // tags must exist in the project's tag list.
            waypoints[i].tag = angle > 1 ? "RGT" : angle < -1 ? "LFT" : "STR";
            if (i > 0)
                distanceFromStart[i] = distanceFromStart[i - 1] + Vector3.Distance(waypoints[i - 1].position, waypoints[i].position);
            float roll = waypoints[i].eulerAngles.z;
            // eulerAngles.z lies in 0 to 360, so 350 becomes -10.
            bankedAngle[i] = roll > 180 ? roll - 360 : roll;
            // Nearest limit points are found by distance alone, since checkIfAreParallel is false.
            waypointLeft[i] = GetNearWaytpointTrackLimit(waypoints[i], waypointsLeft, false);
            waypointRight[i] = GetNearWaytpointTrackLimit(waypoints[i], waypointsRight, false);
        }
        radius = GetRadiusOfLine(waypoints);
        GetRadiusHill(ref radiusHill, waypoints);
    }

    //radius of each waypoint from the distance along its next 5 segments against their chord
    private float[] GetRadiusOfLine(List<Transform> waypoints)
    {
        // Fresh zeroed arrays are required, because GetDistanceOfSegments adds onto its entries
        // rather than assigning them.
        segmentCurveDistances = new float[waypoints.Count];
        segmentStraightDistance = new float[waypoints.Count];
        segmentIsSet = new bool[waypoints.Count];
        for (int i = 0; i < waypoints.Count; i++)
            GetDistanceOfSegments(i, waypoints, ref segmentCurveDistances);
        return GetRadius(waypoints, waypoints.Count, segmentCurveDistances, segmentStraightDistance);
    }

    private int currIndx = 0;

    void Start()
    {
    }

    /// <summary>
    /// Runs in the editor's gizmo pass. The main-track part runs only when trackCenter,
    /// centerLineRoot and outerLineRoot are set; each sub-track entry with a trackCenter is drawn
    /// after it.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (manager == null)
        {
            manager = transform.root.GetComponent<IRDSManager>();
        }

        if (trackCenter && centerLineRoot && outerLineRoot)
        {
            int i = 0;

            Gizmos.color = Color.red;

            Transform[] allWaypoints = redWaypointRoot.GetComponentsInChildren<Transform>();
            Transform[] blueWaypoints = blueWaypointRoot.GetComponentsInChildren<Transform>();
            Transform[] greenWaypoints = greenWaypointRoot.GetComponentsInChildren<Transform>();
            Transform[] centerLinePoints = centerLineRoot.GetComponentsInChildren<Transform>();
            Transform[] outerLinePoints = outerLineRoot.GetComponentsInChildren<Transform>();

            // Each radius array is reallocated to the racing line's length when its length
            // differs, which discards its processed values; the loop below writes each waypoint's
            // IRDSSpeedLimits hill radius into radiusHill1.
            if (radiusHill1 == null || radiusHill1.Length != waypointsSerialized.Count)
                radiusHill1 = new float[waypointsSerialized.Count];
            if (radius1 == null || radius1.Length != waypointsSerialized.Count)
                radius1 = new float[waypointsSerialized.Count];

            // Arrays from GetComponentsInChildren hold their container at index 0, hence the -1 on
            // their lengths; longest is the largest waypoint count among the drawn lines.
            int longest = waypointsSerialized.Count >= centerLinePoints.Length - 1 ? waypointsSerialized.Count : centerLinePoints.Length - 1;

            bool racingLineEmpty = waypointsSerialized != null && waypointsSerialized.Count > 1 && waypointsSerialized[0] != null ? false : true;
            Transform[] waypointsPits = new Transform[0];
            // GameObject.Find searches the whole scene by name and finds only active objects.
            bool isPit = GameObject.Find("PitLine_Track") ? true : false;

            if (hasPitLane)
            {
                if (isPit)
                {
                    if (pitLine == null)
                        pitLine = GameObject.Find("PitLine_Track");
                    waypointsPits = pitLine.GetComponentsInChildren<Transform>();
                    longest = longest >= waypointsPits.Length - 1 ? longest : waypointsPits.Length - 1;
                }
            }

            if (editModeActive)
            {
                for (i = 0; i < longest; i++)
                {
                    Vector3 pos2 = Vector3.zero,
                    pos1 = Vector3.zero;

                    if (i < centerLinePoints.Length)
                        pos1 = centerLinePoints[i < centerLinePoints.Length ? i : 1].position;
                    if (i < outerLinePoints.Length)
                        pos2 = outerLinePoints[i < outerLinePoints.Length ? i : 1].position;

                    Vector3 pos3 = Vector3.zero;
                    if (hasPitLane)
                    {
                        if (isPit)
                            pos3 = waypointsPits[i < waypointsPits.Length ? i : 0].position;
                    }

                    // Segments start at i > 1, since index 0 of the child arrays is the container.
                    if (!racingLineEmpty && i > 1 && i < longest)
                    {
                        Vector3 pos4 = racingLineEmpty ? Vector3.zero : waypointsSerialized[i < waypointsSerialized.Count ? i : 0].position;
                        int waypIndex = i - 1 < waypointsSerialized.Count ? i - 1 : 0;
                        IRDSSpeedLimits spl = waypointsSerialized[waypIndex].GetComponent<IRDSSpeedLimits>();
                        radiusHill1[waypIndex] = spl.HillRadius;
                        // The colour encodes the hill radius when it is below float.MaxValue, and
                        // the track radius otherwise, as ratios to 300. A radius of 150 gives red
                        // 2 and green 0.5, and 600 gives red 0.5 and green 2, so tight bends show
                        // red and wide ones green.
                        float h = ((radiusHill1[waypIndex] != float.MaxValue && radiusHill1[waypIndex] < float.MaxValue) ? radiusHill1[waypIndex] : radius1[waypIndex]) / 300;
                        float w = 300f / ((radiusHill1[waypIndex] != float.MaxValue && radiusHill1[waypIndex] < float.MaxValue) ? radiusHill1[waypIndex] : radius1[waypIndex]);
                        Gizmos.color = new Color(w, h, 0f, 1f);
                        Gizmos.DrawLine(waypointsSerialized[waypIndex].position, pos4);
                    }

                    if (i > 1 && i < longest)
                    {
                        Vector3 prevPos2 = Vector3.zero, prevPos1 = Vector3.zero;

                        Gizmos.color = Color.yellow;

                        if (i < centerLinePoints.Length)
                        {
                            prevPos2 = centerLinePoints[i - 1 < centerLinePoints.Length ? i - 1 : 1].position;
                            Gizmos.DrawLine(prevPos2, pos1);
                        }

                        if (i < outerLinePoints.Length)
                        {
                            prevPos1 = outerLinePoints[i - 1 < outerLinePoints.Length ? i - 1 : 1].position;
                            Gizmos.DrawLine(prevPos1, pos2);
                        }

                        if (hasPitLane)
                        {
                            if (isPit)
                            {
                                if (i < waypointsPits.Length)
                                {
                                    Vector3 prevPos = waypointsPits[i - 1 < waypointsPits.Length ? i - 1 : 0].position;
                                    Gizmos.color = Color.green;
                                    Gizmos.DrawLine(prevPos, pos3);
                                }
                            }
                        }
                    }
                }

                currIndx++;

                // Draws each line's closing segment from its last point back to its first; the
                // centre and outer arrays close to index 1, skipping their container.
                if (drawSegmentLines)
                {
                    if (waypointsSerialized.Count > 1)
                    {
                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(racingLineEmpty ? Vector3.zero : waypointsSerialized[waypointsSerialized.Count - 1].position, racingLineEmpty ? Vector3.zero : waypointsSerialized[0].position);
                    }

                    if (centerLinePoints.Length > 1)
                    {
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawLine(centerLinePoints[centerLinePoints.Length - 1].position, centerLinePoints[1].position);
                    }

                    if (outerLinePoints.Length > 1)
                    {
                        Gizmos.DrawLine(outerLinePoints[outerLinePoints.Length - 1].position, outerLinePoints[1].position);
                    }
                }
            }

            Gizmos.color = Color.red;
            // Draws markers for each waypoint group; these calls also add a MeshFilter and a
            // MeshRenderer to any waypoint that lacks them.
            activateMeshWaypoints(allWaypoints, editModeActive, true);
            Gizmos.color = Color.green;
            activateMeshWaypoints(greenWaypoints, editModeActive, true);
            Gizmos.color = Color.blue;
            activateMeshWaypoints(blueWaypoints, editModeActive, true);
            Gizmos.color = Color.yellow;
            activateMeshWaypoints(extraWaypointRoot.GetComponentsInChildren<Transform>(), editModeActive, true);
            Gizmos.color = Color.magenta;

            if (additionalWaypointContainers.Length != 0)
            {
                foreach (Transform t in additionalWaypointContainers)
                {
                    Transform[] allWaypointsAdjustObject = t.GetComponentsInChildren<Transform>();
                    activateMeshWaypoints(allWaypointsAdjustObject, editModeActive, true);
                }
            }
        }


        if (manager.mainManager.Count > 0)
        {
            foreach (IRDSManager.IRDSSubTrackData item in manager.mainManager)
            {
                if (item.trackCenter)
                {
                    int i = 0;

                    Gizmos.color = Color.red;

                    Transform[] allWaypoints = item.waypointContainer.GetComponentsInChildren<Transform>();                    
                    Transform[] racingLinePoints = item.racingLine.GetComponentsInChildren<Transform>();
                    Transform[] rightLimitPoints = item.trackRightContainer.GetComponentsInChildren<Transform>();
                    Transform[] leftLimitPoints = item.trackLeftContainer.GetComponentsInChildren<Transform>();

                    int longest = racingLinePoints.Length >= rightLimitPoints.Length ? racingLinePoints.Length : rightLimitPoints.Length;

                    bool racingLineEmpty = racingLinePoints.Length > 1 && racingLinePoints != null && racingLinePoints[0] != null ? false : true;
                    bool trackLimitsEmpty = rightLimitPoints.Length > 1 && rightLimitPoints != null && rightLimitPoints[0] != null && leftLimitPoints.Length > 1 && leftLimitPoints != null && leftLimitPoints[0] != null ? false : true;

                    if (editModeActive)
                    {
                        
                        for (i = 0; i < longest; i++)
                        {
                            if (i > 1 && i < longest)
                            {
                                if (!racingLineEmpty)
                                {
                                    Gizmos.color = item.redLineColor;
                                    Vector3 pos3 = racingLinePoints[i < racingLinePoints.Length ? i : 0].position;
                                    Vector3 prevPos = racingLinePoints[i - 1 < racingLinePoints.Length ? i - 1 : 0].position;
                                    Gizmos.DrawLine(prevPos, pos3);
                                }
                                // Draws each limit from point i-1 to point i, on both sides.
                                if (!trackLimitsEmpty)
                                {
                                    Vector3 prevPos1 = leftLimitPoints[i < leftLimitPoints.Length ? i : 0].position;
                                    Vector3 pos1 = rightLimitPoints[i < rightLimitPoints.Length ? i : 0].position;
                                    Vector3 prevPos = rightLimitPoints[i - 1 < rightLimitPoints.Length ? i - 1 : 0].position;
                                    Vector3 pos2 = leftLimitPoints[i - 1 < leftLimitPoints.Length ? i - 1 : 0].position;
                                    Gizmos.color = item.trackLimitsColor;
                                    Gizmos.DrawLine(prevPos, pos1);
                                    Gizmos.DrawLine(pos2, prevPos1);
                                }
                            }
                        }

                        currIndx++;
                    }


                    Gizmos.color = item.redLineColor;
                    activateMeshWaypoints(allWaypoints, editModeActive, true);
                    Gizmos.color = item.trackLimitsColor;
                    activateMeshWaypoints(item.trackCenterContainer.GetComponentsInChildren<Transform>(), editModeActive, true);

                    // When myMainTrackInitial is 0, the cubes mark the leave and rejoin points on
                    // the main racing line; otherwise myMainTrackInitial and myMainTrackEnd are
                    // 1-based indices of the sub tracks that hold them.
                    if (item.myMainTrackInitial == 0)
                    {
                        Gizmos.DrawCube(manager.WaypointManager.waypointsSerialized[item.mainTrackInitialWaypoint].transform.position, Vector3.one * 2.5f);
                        Gizmos.DrawCube(manager.WaypointManager.waypointsSerialized[item.mainTrackEndWaypoint].transform.position, Vector3.one * 2.5f);
                    }
                    else
                    {
                        Gizmos.DrawCube(manager.mainManager[item.myMainTrackInitial-1].waypointsSerialized[item.mainTrackInitialWaypoint].transform.position, Vector3.one * 2.5f);
                        Gizmos.DrawCube(manager.mainManager[item.myMainTrackEnd-1].waypointsSerialized[item.mainTrackEndWaypoint].transform.position, Vector3.one * 2.5f);
                    }
                }
            }
        }
        // Updated only after every group has gone through activateMeshWaypoints, so every group
        // sees the same edit-mode change and switches its meshes in this pass.
        previouseditMode = editModeActive;
    }

    /// <summary>
    /// On an edit-mode change, it either assigns pitMesh and pitMaterial and shows the renderer, or
    /// hides the renderer. Spheres are drawn only when fromDrawGizmos is set, because Gizmos calls
    /// take effect only during gizmo drawing.
    /// </summary>
    private void activateMeshWaypoints(Transform[] waypointsToActivate, bool activate, bool fromDrawGizmos)
    {
        foreach (Transform item in waypointsToActivate)
        {
            if (!item.gameObject.GetComponent<MeshFilter>())
            {
                item.gameObject.AddComponent<MeshFilter>();
            }

            if (!item.gameObject.GetComponent<MeshRenderer>())
            {
                item.gameObject.AddComponent<MeshRenderer>();
            }

            if (activate)
            {
                if (previouseditMode != editModeActive)
                {
                    item.gameObject.GetComponent<MeshFilter>().mesh = pitMesh;
                    item.gameObject.GetComponent<MeshRenderer>().material = pitMaterial;
                    item.gameObject.GetComponent<MeshRenderer>().enabled = true;
                }
                if (fromDrawGizmos)
                    Gizmos.DrawSphere(item.position, 0.5f);
            }
            else
            {
                if (previouseditMode != editModeActive)
                {
                    item.gameObject.GetComponent<MeshRenderer>().enabled = false;
                }

            }
        }
    }

    /// <summary>
    /// Linear scan for the closest candidate, measured in the waypoint's local space, so the
    /// waypoint's scale enters the distance; a uniform scale gives the same winner as world
    /// distance. With checkIfAreParallel set, only candidates whose forward axis is within about 26
    /// degrees of the waypoint's (dot product above 0.9) count. Ties keep the first index, and an
    /// empty list or no qualifying candidate returns 0.
    /// </summary>
    public static int GetNearWaytpointTrackLimit(Transform waypoint, List<Transform> waypointTrackLimit, bool checkIfAreParallel)
    {
        float minDistMag = float.MaxValue;
        float distance = 0;
        int currIndex = 0;

        for (int i = 0; i < waypointTrackLimit.Count; i++)
        {
            Vector3 relativePoint = waypoint.InverseTransformPoint(waypointTrackLimit[i].position);
            float angle = Vector3.Dot(waypoint.forward, waypointTrackLimit[i].forward);
            if (!checkIfAreParallel)
                angle = 1;

            distance = relativePoint.magnitude;
            if (distance < minDistMag && angle > 0.9f)
            {
                minDistMag = distance;
                currIndex = i;
            }
        }
        return currIndex;

    }

    /// <summary>
    /// Same nearest search over markers, with no heading check.
    /// </summary>
    public static int GetNearWaytpointTrackLimit(Transform waypoint, List<IRDSMarker> waypointTrackLimit)
    {
        float minDistMag = float.MaxValue;
        float distance = 0;
        int currIndex = 0;


        for (int i = 0; i < waypointTrackLimit.Count; i++)
        {
            Vector3 relativePoint = waypoint.InverseTransformPoint(waypointTrackLimit[i].transform.position);
            distance = relativePoint.magnitude;
            if (distance < minDistMag)
            {
                minDistMag = distance;
                currIndex = i;
            }
        }

        return currIndex;
    }

    /// <summary>
    /// Sums the horizontal (x–z) lengths of the five segments from waypoint i onward, wrapping at
    /// the list's end, into SegmentDistance[i]. It stores in segmentStraightDistance[i] the x–z
    /// chord from i to the waypoint five ahead, since j2 ends as i + 5, wrapped.
    /// </summary>
    private void GetDistanceOfSegments(int i, List<Transform> Waypoints, ref float[] SegmentDistance)

    {
        int j1 = i;
        int j2 = i;

        int j = i + 1;

        if (j >= Waypoints.Count)
            j = 0;

        if (i >= Waypoints.Count)
        {
            i = 0;
            j1 = i;
        }

        if (j2 >= Waypoints.Count)
        {
            j2 = 0;
        }

        for (int k = 0; k < 5; k++)
        {
            SegmentDistance[j1] += Vector2.Distance(new Vector2(Waypoints[i].transform.position.x, Waypoints[i].transform.position.z),
                                                                                    new Vector2(Waypoints[j].transform.position.x, Waypoints[j].transform.position.z));
            j2 = j;
            i++;
            j++;

            if (j >= Waypoints.Count)
                j = 0;


            if (i >= Waypoints.Count)
                i = 0;
        }

        // On a straight, the arc equals the chord. Setting the chord 0.0001 below the arc keeps
        // the chord-to-arc ratio under 1 for GetRadius, where a ratio of exactly 1 makes the first
        // guess 0 and the Newton step divide 0 by 0.
        if (j1 < segmentIsSet.Length)
        {
            segmentIsSet[j1] = true;
            segmentStraightDistance[j1] = Vector2.Distance(new Vector2(Waypoints[j1].transform.position.x, Waypoints[j1].transform.position.z), new Vector2(Waypoints[j2].transform.position.x, Waypoints[j2].transform.position.z));
            if (SegmentDistance[j1] <= segmentStraightDistance[j1])
                segmentStraightDistance[j1] = SegmentDistance[j1] - 0.0001f;
        }

    }

    /// <summary>
    /// Runs only when waypoint i is tagged "DOWN". It walks forward to the first "STR" waypoint,
    /// adding each step's z–y plus x–y plane lengths, and stores the same measure taken straight
    /// from i to that waypoint.
    /// </summary>
    private void GetDistanceOfSegmentsHill(int i)

    {
        int j1 = i;
        int j2 = i;

        int j = i + 1;

        if (j >= mainWaypoints.Count)
            j = 0;

        if (i >= mainWaypoints.Count)
            i = 0;

        if (j2 >= mainWaypoints.Count)
        {
            j2 = 0;
        }
        int steps = 0;

        if (segmentTypes[j2] == "DOWN")
        {
            while (segmentTypes[i] != "STR")
            {
                hillDistanceAccumulator[j1] += Vector2.Distance(new Vector2(mainWaypoints[i].transform.position.z, mainWaypoints[i].transform.position.y),
                                                     new Vector2(mainWaypoints[j].transform.position.z, mainWaypoints[j].transform.position.y)) + Vector2.Distance(
                                                                                                     new Vector2(mainWaypoints[i].transform.position.x, mainWaypoints[i].transform.position.y),
                                                                                                     new Vector2(mainWaypoints[j].transform.position.x, mainWaypoints[j].transform.position.y));
                j2 = j;
                i++;
                j++;

                if (j >= mainWaypoints.Count)
                    j = 0;

                if (i >= mainWaypoints.Count)
                    i = 0;
                steps++;
            }

            hillSegmentDistance[j1] = Vector2.Distance(new Vector2(mainWaypoints[j1].transform.position.z, mainWaypoints[j1].transform.position.y),
                                new Vector2(mainWaypoints[j2].transform.position.z, mainWaypoints[j2].transform.position.y)) + Vector2.Distance(
                                    new Vector2(mainWaypoints[j1].transform.position.x, mainWaypoints[j1].transform.position.y),
                                    new Vector2(mainWaypoints[j2].transform.position.x, mainWaypoints[j2].transform.position.y));

        }
        // Keeps the straight measure below the path measure, as GetDistanceOfSegments does for its
        // chord.
        if (hillDistanceAccumulator[j1] - hillSegmentDistance[j1] <= 0)
            hillSegmentDistance[j1] = hillDistanceAccumulator[j1] - 0.0001f;

    }

    /// <summary>
    /// Marks segment i as a curve when its waypoint carries a left or right bend tag.
    /// </summary>
    private void GetSegmentIsCurve(int i, ref List<Transform> waypointsSerialized, ref bool[] segmentsIsCurve)
    {
        if (waypointsSerialized[i].tag == "LFT" || waypointsSerialized[i].tag == "RGT")
        {
            segmentsIsCurve[i] = true;
        }
        else
        {
            segmentsIsCurve[i] = false;
        }
    }

    /// <summary>
    /// For an arc of length L and chord c, c/L = sin θ / θ, where θ is half the turned angle, and
    /// the radius is L / 2θ. The loop solves sin θ = d·θ with six Newton steps, starting from the
    /// small-angle estimate θ ≈ √(6(1−d)). A quarter circle of radius 10 has L ≈ 15.71, c ≈ 14.14
    /// and d ≈ 0.900; the first guess is 0.773 against an exact 0.785, and the result is 15.71 /
    /// 1.571 = 10.
    /// </summary>
    private float[] GetRadius(List<Transform> Waypoints, int numsegment, float[] segmentDistance, float[] chordDistance)
    {
        float[] radii = new float[numsegment];

        for (int e = 0; e < Waypoints.Count; e++)
        {
            float dist = segmentDistance[e];
            float d = chordDistance[e] / dist;
            float theta = 0;

            float[] theta2 = new float[7];
            theta2[0] = Mathf.Sqrt(6 - 6 * d);
            float[] coseno = new float[7];

            coseno[0] = Mathf.Cos(theta2[0]);

            for (int i2 = 1; i2 < 7; i2++)
            {
                theta2[i2] = theta2[i2 - 1] - (Mathf.Sin(theta2[i2 - 1]) - d * theta2[i2 - 1]) / (coseno[i2 - 1] - d);

                coseno[i2] = Mathf.Cos(theta2[i2]);
            }

            theta = 2 * theta2[6];

            float r1 = dist / theta;

            // A NaN radius repeats the previous waypoint's value.
            if (float.IsNaN(r1) && e > 0)
            {
                radii[e] = radii[e - 1];
            }
            else
            {
                radii[e] = dist / theta;
            }
        }
        radii[0] = radii[1];  //initialize value because code generate an error for 0

        for (int e = 0; e < Waypoints.Count; e++)  //and now smoothen extreme values and we have the correct radius and quantazation segments for left and right
        {

            // For each run of consecutive waypoints with the same bend tag, finds the tightest
            // radius and pulls every radius from the run's start up to that waypoint halfway
            // toward it. Radii 80, 60, 40 become 60, 50, 40, and waypoints after the tightest one
            // are left unchanged.
            if (Waypoints[e].tag == "RGT" || Waypoints[e].tag == "LFT")
            {

                int p = e;
                int ctd = 0;
                int j2 = 0;
                int smallestIndex = 0;
                float smallValue = float.MaxValue;
                // ctd < numsegment stops the walk after one full lap when every waypoint carries
                // the same tag.
                while ((Waypoints[e].tag == Waypoints[p].tag) && ctd < numsegment)
                {
                    ctd++;
                    if (radii[p] < smallValue)   //if a value is smaller than the last, mark it
                    {
                        smallValue = radii[p];
                        smallestIndex = p;
                        j2++;
                    }

                    p++;                                    // p (next segment) index has to be smaller than the amount of segment

                    if (p >= Waypoints.Count)  //if is equal or bigger, set up initial value to reset and star counting from zero again
                    {
                        p = 0;
                    }
                }

                // A tightest waypoint before e means the run wrapped past the end of the list, so
                // the pull covers e to the end and then 0 up to it.
                if (smallestIndex < e)
                {
                    int j4 = 0;
                    for (int j = e; j < Waypoints.Count; j++)
                    {
                        radii[j] -= (radii[j] - radii[smallestIndex]) * 0.5f;
                        j4++;
                    }
                    for (int j = 0; j < smallestIndex; j++)
                    {
                        radii[j] -= (radii[j] - radii[smallestIndex]) * 0.5f;
                        j4++;
                    }
                }

                else
                {
                    int j4 = 0;
                    for (int j = e; j < smallestIndex; j++)
                    {
                        radii[j] -= (radii[j] - radii[smallestIndex]) * 0.5f;
                        j4++;
                    }
                }
                // Continues after the run, so its waypoints are not treated as new run starts.
                e += ctd;
            }

        }

        return radii;
    }

    /// <summary>
    /// Each waypoint needs an IRDSSpeedLimits component; its HillRadius is copied as set in the
    /// scene, not computed.
    /// </summary>
    private void GetRadiusHill(ref float[] radiusHill, List<Transform> waypoints)
    {
        radiusHill = new float[waypoints.Count];
        int e = 0;
        foreach (var item in waypoints)
        {
            radiusHill[e] = item.GetComponent<IRDSSpeedLimits>().HillRadius;
            e++;
        }
        radiusHill[0] = radiusHill[1];  //initialize value because code generate an error for 0
    }

    /// <summary>
    /// Bearing of waypointSecond in waypointFirst's local frame, in degrees, minus 90. A point
    /// straight ahead gives -90 and one straight to the right gives 0; ProcessTrackWaypoints adds
    /// the 90 back.
    /// </summary>
    private float GetForwardAngle(Transform waypointFirst, Transform waypointSecond)

    {
        Vector3 localTarget = waypointFirst.InverseTransformPoint(waypointSecond.position);
        return Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg - 90;
    }

}
