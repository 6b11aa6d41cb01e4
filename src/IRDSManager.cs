/*
 * Holds the serialized track layout data as a list of per-subtrack records, along with race-mode
 * and display settings. At Start it clears the settings that belong to a race mode other than the
 * selected one. As a result, lastManStandingIsByTime can stay true only in LastManStanding, and
 * checkPointStartTime keeps its value only in CheckPoints.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

public class IRDSManager : MonoBehaviour
{
	/// <summary>
	/// One entry of mainManager; Serializable so Unity stores its containers, per-segment arrays
	/// and waypoint lists with the scene.
	/// </summary>
	[Serializable]
	public class IRDSSubTrackData
	{
		public GameObject trackCenterContainer;
		public GameObject racingLine;
		public GameObject trackCenter;
		public GameObject waypointContainer;
		public GameObject trackRightContainer;
		public GameObject trackLeftContainer;
		public GameObject subTrackContainer;
		public GameObject checkPointsContainer;
		public float[] SegmentDistanceFromStart1; //Store the distance of each segmentfrom start
		public float[] radius1;
		public float[] radiusHill1;
		public float[] radiusPit1;
		public float[] bankedAngle1;
		public int[] currentWaypointLeft1, currentWaypointRight1;
		public bool processAllData;
		public List<Transform> waypointsSerialized;
		public List<Transform> waypointsRightSerialized;
		public List<Transform> waypointsLeftSerialized;
		public List<Transform> waypointsPitsSerialized;
		public int numSegments = 1000;
		public int mainTrackInitialWaypoint;
		public int mainTrackEndWaypoint;
		public bool dataNotProcessed = true;
		public Color redLineColor = Color.red;
		public Color trackLimitsColor = Color.yellow;
		public bool isOpen = true;
		public bool isMainTrack;
		public int myMainTrackInitial;//define where does my subtrack strat when belongs to another subtrack
		public int myMainTrackEnd;//define where does my initial subtrack ends when belongs to another subtrack
		public List<IRDSCheckPoints> checkPoints = new List<IRDSCheckPoints>();
		public float totalSubTrackDisance;
		public float avarageRadiusForSpeedSubTrack;
		public float avarageRadiusForSpeedMainTrack;
		public int myRealMainTrackInitialWaypoint;
		public int myRealMainTrackEndWaypoint;
		public float myTotalDistance;
		public BoxCollider myEntrance;//define the entrance of my subtrack
		public int myEntrancePlace;//define in wich segment my subtrack starts
		public int copEntranceWP;//wp number on neccesary subtracks where cops should reverse back
		public int myEntranceWP;
	}
	/// <summary>
	/// Initialized so the list exists even before any subtrack is added.
	/// </summary>
	[SerializeField] public List<IRDSSubTrackData> mainManager = new List<IRDSSubTrackData>();
	public int currentTrackEdited;
	/// <summary>
	/// Unity serializes enum fields by their integer value, so inserting or reordering members
	/// changes which mode previously saved scenes select.
	/// </summary>
	public enum RaceModes{Circuit, LastManStanding, CheckPoints,CaptureTheFlag,SpeedTrap,Sprint}
	public RaceModes raceModes;
	public bool lastManStandingIsByTime;
	public float lastManStandingCounterTime = 25f;
	public float SpeedThreshold;
	public IRDSWPManager WaypointManager;
	public UnityEngine.Object[] ManagerObjects;
	public IRDSPlaceMarkers PlaceMarkers;
	public BoxCollider[] TrackColliders;
	public List<IRDSCarControllerAI>  OpponentsVar = new List<IRDSCarControllerAI>();
	public IRDSCarGUI CarGui;
	public bool editMode;
	public IRDSStatistics RaceStatistics;
	public float checkPointStartTime = 50f;
	public GUIText StatusText;
	public IRDSInitialCounter InitialCounter;
	public bool StartupFlag;
	public bool addTrackLimitAndRacingLine;//Add track limits and racing line gameobjects if needed
	public int subtrackOptions = 100;
	public GameObject ManagerObject;
	public bool ShowRaceInfo = true;
	public int MaxSubtrackOptions = 100;
	public int SubtrackLimit = 100;
	public int CheckPointLimit = 100;
	public bool UseSubtrackSplines = true;
	public float markersRefreshrate = 0.2f;
	public bool showSplineControlPoints = true;
	public bool showHandlesForSelected;
	public bool showMoveRotateHandles = true;
	/// <summary>
	/// Runs after every Awake in the scene, so values read earlier by other components in Awake
	/// still hold the Inspector settings.
	/// </summary>
	void Start()
	{
		if (raceModes != RaceModes.LastManStanding) {
			// Forces the flag off so a leftover Inspector value cannot carry into another mode;
			// for example, Circuit with the flag ticked ends with it false.
			lastManStandingIsByTime = false;
		}
		if (raceModes != RaceModes.CheckPoints) {
			// Any mode but CheckPoints ends with -1 here whatever the Inspector held, so the
			// default 50 survives only in CheckPoints.
			checkPointStartTime = -1;
		}
	}
}
