using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class IRDSCarControllerAI : MonoBehaviour
{
	public enum SubTrackChooseModes { Fastest, Random, Shortest }

	//driver
	public string driverName;
	public int playerNumber;
	public int myGridPosition;
	public bool isExternalCarPhysics;
	public bool isNetworkCar;
	public bool hitObject;
	public Texture myIcon;

	//driving settings, set from the menu's DriversSettings
	public float humanError;
	public float aggressivenessOnBrake = 1;
	public float speedSteeringFactor = 2;
	public float lookAheadFactor = 1;
	public float LookAheadConst = 10;
	public float corneringSpeedFactor = 1.5f;
	public float maxDriftAngle = 5;
	public float driftingThrottleFactor = 0.5f;
	public float steeringDriftFactor = 0.2f;
	public float sideAvoidingFactor = 1;
	public float collisionSideFactor = 1;
	public float overtakeFactor = 1;
	public float overtakeSpeedDifference = -3;
	public float overtakeOffsetIncrementMin = 0.015f;
	public float overtakeOffsetIncrementMax = 0.03f;
	public float backToLineIncrement = 0.01f;
	public float shiftFactor = 0.5f;
	public float shiftUpFactor = 0.95f;
	public float tyreChangePercentage = 0.1f;
	public float fuelLoadPercentage = 0.1f;
	public float fullAccelMargin = 1;
	public float frontCollisionDistance = 50;
	public float backCollisionDistance = 25;
	public float sideMargin = 0.2f;
	public float heightMargin = 5;
	public float lengthMargin = 0.5f;
	public float sideMarginLimit = 0.2f;
	public float offTrackThrottleMulpilier = 1;
	public float jumpThrottleMulpilier = 1;
	public float jumpThrottleTime = 0.5f;
	public SubTrackChooseModes subTrackChoosedMode = SubTrackChooseModes.Fastest;
	public bool threeWideStyle;
	public bool overrideNitroInput;

	//dynamic AI
	public bool enableDAC;
	public float targetDistanceFromPlayer;
	public float targetDistanceFromPlayerThreshold = 25;
	public float minAgressivenesOnBrakeDAC = 0.5f;
	public float maxAgressivenesOnBrakeDAC = 1;
	public float minCorneringSpeedFactorDAC = 0.8f;
	public float maxCorneringSpeedFactorDAC = 1.5f;

	//assists of a player's car
	public bool autoBrake;
	public bool autoSteering;
	public bool autoThrottle;
	public bool pitsAutopilot;

	//respawn
	public bool respawn = true;
	public bool respawnAtWP = true;
	public bool alwaysRespawn;
	public float respawnHeight = 1;
	public float respawnSpeed;
	private float respawnTimer = 5;
	private float unstuckTime = 5;
	public void SetRespawnTimer(float time){respawnTimer = time;}
	public void SetUnstuckTime(float time){unstuckTime = time;}

	//yellow flag, applied by IRDSNavigateTWaypoints to BB
	public bool yellowFlag;
	public int firstWaypointSpdRest;
	public int lastWaypointSpdRest;
	public float spdLimit;

	//pits
	public int myPitNumber;
	public bool alreadyPit;
	public bool driveThroughPits;
	public int GetMyPit(){return myPitNumber;}

	//race modes and cops
	public bool copMode;
	public float copAgressivenessMultiplier = 1;
	public float copBrakeRange = 10;
	public float copPatrolSpeed = 20;
	public float copLockOnDistance = 50;
	public float captureTheFlagHitStrength = 5;
	public bool haveTheFlag;
	public float lastManStandingTimeLeft;
	public float checkPointTimeLeft;
	public int currentCheckPoint;
	public float speedTrapPoints;

	//race bookkeeping
	public List<IRDSCarControllerAI> opponentCars = new List<IRDSCarControllerAI>();
	public float[] BB;//max speed the car can carry on each waypoint
	public float BA;//distance value IRDSNavigateTWaypoints derives the position from
	public float BY;//car length
	public Transform az;//front bumper of the car
	public float lookAheadDistance;
	public int racePosition;
	public float fastestLapTime;
	public bool wrongWay;
	public UnityEvent onLapCompleted = new UnityEvent();

	private int lap = 1;
	private float startTime;
	private float ellapsedTime;
	private float totalTime;
	private float position;
	private bool endRace;

	private IRDSCarControllInput carInputs;
	private IRDSNavigateTWaypoints navigateTWaypoints;
	private IRDSDrivetrain drivetrain;
	private List<IRDSobstaclesInRange> obstacles = new List<IRDSobstaclesInRange>();

	public IRDSCarControllInput GetCarInputs(){return carInputs;}
	public IRDSNavigateTWaypoints GetNavigateTWaypoints(){return navigateTWaypoints;}
	public Transform GetCenter(){return carInputs != null && carInputs.centerOfMassTransform != null ? carInputs.centerOfMassTransform : transform;}
	public float GetCarDepth(){return carInputs != null ? carInputs.carSize.size.z : 0;}
	public int GetCurrentWaypointS(){return navigateTWaypoints != null ? navigateTWaypoints.NextWaypoint : 0;}

	public int GetLap(){return lap;}
	public void SetLap(int value)
	{
		lap = value;
		if (IRDSStatistics.TotalLaps > 0 && lap > IRDSStatistics.TotalLaps)
			endRace = true;
	}
	public bool GetEndRace(){return endRace;}
	public float GetStartTime(){return startTime;}
	public void SetStartTime(float time){startTime = time;}
	public void TimerStart(){startTime = Time.time;}
	public void getEllapsedTime(){ellapsedTime = Time.time - startTime;}
	public float GetEllapsedTime(){return ellapsedTime;}
	public float GetTotalTime(){return totalTime;}
	public void SetTotalTime(float time){totalTime = time;}
	public float GetPosition(){return position;}
	public void SetPosition(float value){position = value;}

	void Awake()
	{
		carInputs = GetComponent<IRDSCarControllInput>();
		navigateTWaypoints = GetComponent<IRDSNavigateTWaypoints>();
		drivetrain = GetComponent<IRDSDrivetrain>();
		isExternalCarPhysics = drivetrain == null;
		BY = GetCarDepth();
		if (az == null)
		{
			//a point at the front bumper, where the track limits are measured from
			az = new GameObject("FrontBumper").transform;
			az.parent = GetCenter();
			az.localPosition = Vector3.zero;
			az.localRotation = Quaternion.identity;
			az.position = GetCenter().position + transform.forward * BY / 2;
		}
	}

	void Start()
	{
		IRDSManager manager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;
		if (manager != null)
		{
			foreach (IRDSCarControllerAI car in manager.OpponentsVar)
				if (car != this && car != null && !opponentCars.Contains(car))
					opponentCars.Add(car);
		}
		UpdateOppQuantity();
	}

	//rebuilds what the AI keeps of each opponent, after opponentCars changed
	public void UpdateOppQuantity()
	{
		opponentCars.RemoveAll(car => car == null || car == this);
		obstacles.Clear();
		for (int i = 0; i < opponentCars.Count; i++)
		{
			IRDSobstaclesInRange obstacle = new IRDSobstaclesInRange();
			obstacle.obstacleIndex = i;
			obstacle.vars = opponentCars[i];
			obstacles.Add(obstacle);
		}
	}

	public void ResetOvertakeOffsets()
	{
	}

	public float GetMaxSpeed(int index, float radius, ref List<Transform> waypoints, ref float[] bankedAngle)
	{
		return carInputs != null ? carInputs.GetTopSpeed() / 3.6f : 0;
	}
}
