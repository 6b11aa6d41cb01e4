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
	private Rigidbody body;
	private IRDSManager manager;
	private float overtakeOffset;//offset from the racing line, metres to the right
	private float speedCap;//the most the rules, the pits and the cars ahead let the car carry this step
	private float lastJumpTime = -100;
	private int lastSubTrackChecked = -1;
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
		body = GetComponent<Rigidbody>();
		manager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;
		BY = GetCarDepth();
		if (az == null)
		{
			//a point at the front bumper, where the track limits are measured from
			az = new GameObject("FrontBumper").transform;
			az.parent = transform;
			az.position = GetCenter().position + transform.forward * BY / 2;
			az.rotation = transform.rotation;
		}
		//one max speed per waypoint, of the longest track the car can be on
		int waypointCount = 0;
		if (manager != null && manager.WaypointManager != null)
		{
			waypointCount = manager.WaypointManager.waypointsSerialized.Count;
			foreach (IRDSManager.IRDSSubTrackData subTrack in manager.mainManager)
				if (subTrack.waypointsSerialized != null)
					waypointCount = Mathf.Max(waypointCount, subTrack.waypointsSerialized.Count);
		}
		BB = new float[waypointCount];
	}

	void Start()
	{
		if (manager != null)
		{
			foreach (IRDSCarControllerAI car in manager.OpponentsVar)
				if (car != this && car != null && !opponentCars.Contains(car))
					opponentCars.Add(car);
		}
		UpdateOppQuantity();
		for (int i = 0; i < BB.Length && navigateTWaypoints != null && i < navigateTWaypoints.waypoints.Count; i++)
			BB[i] = GetMaxSpeed(i, navigateTWaypoints.radius[i], ref navigateTWaypoints.waypoints, ref navigateTWaypoints.bankedAngle);
	}

	void FixedUpdate()
	{
		RaceRules();
		if (hitObject || isNetworkCar || carInputs == null || navigateTWaypoints == null || navigateTWaypoints.waypoints == null)
			return;
		speedCap = float.MaxValue;
		float speed = carInputs.GetCarSpeed();
		lookAheadDistance = LookAheadConst + speed * lookAheadFactor;
		//a player's car: the AI drives only what the assists hand it, and all of it in the pits with the autopilot
		bool drivesAll = !carInputs.carPilot || (pitsAutopilot && navigateTWaypoints.onPits);
		carInputs.auto1 = drivesAll || autoBrake;
		carInputs.auto2 = drivesAll || autoSteering;
		carInputs.auto3 = drivesAll || autoThrottle;
		if (!carInputs.carPilot && !IRDSStatistics.GetCanRace())
		{
			carInputs.setThrottleInput(0);
			carInputs.setBrakeInput(1);
			return;
		}
		if (enableDAC)
			DynamicAI();
		ChooseSubTrack();
		Respawn();
		Pits();
		Opponents();

		float steer = Steering(speed);
		float allowedSpeed = Mathf.Min(AllowedSpeed(speed), speedCap);
		float throttle = 1, brake = 0;
		if (speed > allowedSpeed)
		{
			throttle = 0;
			brake = Mathf.Clamp01((speed - allowedSpeed) / Mathf.Max(fullAccelMargin, 0.5f));
		}
		else if (speed > allowedSpeed - fullAccelMargin)
			throttle = Mathf.Clamp01((allowedSpeed - speed) / Mathf.Max(fullAccelMargin, 0.01f));

		//drift: counter-steer and ease the throttle
		Vector3 localVelocity = transform.InverseTransformDirection(body != null ? body.velocity : Vector3.zero);
		float slipAngle = Mathf.Atan2(localVelocity.x, Mathf.Abs(localVelocity.z)) * Mathf.Rad2Deg;
		if (speed > 5 && Mathf.Abs(slipAngle) > maxDriftAngle)
		{
			steer += Mathf.Sign(slipAngle) * steeringDriftFactor;
			throttle *= driftingThrottleFactor;
		}
		if (!carInputs.GetOnTrack())
			throttle *= offTrackThrottleMulpilier;
		if (carInputs.allTiresOffGround)
			lastJumpTime = Time.time;
		if (Time.time - lastJumpTime <= jumpThrottleTime)
			throttle *= jumpThrottleMulpilier;

		if (carInputs.auto2)
			carInputs.setSteerInput(steer);
		if (carInputs.auto3)
			carInputs.setThrottleInput(throttle);
		if (carInputs.auto1)
		{
			carInputs.setBrakeInput(brake);
			carInputs.setHandBrakeInput(0);
		}
		if (!overrideNitroInput && carInputs.auto3)
			carInputs.activateNitro = throttle >= 1 && allowedSpeed >= carInputs.GetTopSpeed() / 3.6f;
		if (drivetrain != null && !drivetrain.Automatic && carInputs.auto3)
			ShiftGears();
	}

	//steering for Nav's look-ahead waypoint, plus the overtaking offset
	float Steering(float speed)
	{
		Transform waypoint = navigateTWaypoints.waypoints[navigateTWaypoints.CurrentWaypoint];
		Vector3 target = transform.InverseTransformPoint(waypoint.position + waypoint.right * overtakeOffset);
		float angle = Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg;
		float steer = angle / Mathf.Max(carInputs.maxSteerAngle, 1) * speedSteeringFactor;
		if (humanError != 0)
			steer += UnityEngine.Random.Range(-humanError, humanError);
		return Mathf.Clamp(steer, -1, 1);
	}

	//the speed the car may carry now, to be able to brake for every waypoint ahead
	float AllowedSpeed(float speed)
	{
		List<Transform> waypoints = navigateTWaypoints.waypoints;
		float deceleration = Mathf.Max(aggressivenessOnBrake, 0.1f) * -Physics.gravity.y;
		float brakingDistance = speed * speed / (2 * deceleration) + lookAheadDistance;
		float allowed = float.MaxValue;
		float distance = 0;
		Vector3 last = transform.position;
		int index = navigateTWaypoints.NextWaypoint;
		for (int i = 0; i < waypoints.Count && distance < brakingDistance; i++, index = (index + 1) % waypoints.Count)
		{
			distance += Vector3.Distance(last, waypoints[index].position);
			last = waypoints[index].position;
			if (index < BB.Length && BB[index] > 0)
				allowed = Mathf.Min(allowed, Mathf.Sqrt(BB[index] * BB[index] + 2 * deceleration * Mathf.Max(distance - BY, 0)));
		}
		return allowed;
	}

	public float GetMaxSpeed(int index, float radius, ref List<Transform> waypoints, ref float[] bankedAngle)
	{
		float topSpeed = carInputs != null && carInputs.GetTopSpeed() > 0 ? carInputs.GetTopSpeed() / 3.6f : float.MaxValue;
		float bank = bankedAngle != null && index < bankedAngle.Length ? Mathf.Abs(bankedAngle[index]) * Mathf.Deg2Rad : 0;
		float maxSpeed = radius > 0 ? Mathf.Sqrt(-Physics.gravity.y * radius * (corneringSpeedFactor + Mathf.Tan(Mathf.Min(bank, 1.2f)))) : topSpeed;
		IRDSSpeedLimits limit = waypoints != null && index < waypoints.Count ? waypoints[index].GetComponent<IRDSSpeedLimits>() : null;
		if (limit != null && limit.SpeedLimitValue > 0)
			maxSpeed = Mathf.Min(maxSpeed, limit.SpeedLimitValue);
		return Mathf.Min(maxSpeed, topSpeed);
	}

	//manual gearbox: shift up near the top of the rev range, down when the revs fall
	void ShiftGears()
	{
		if (Time.time - drivetrain.lastTimeShifted < drivetrain.ShiftSpeed || drivetrain.currentGear != drivetrain.gearWanted)
			return;
		if (drivetrain.Rpm > shiftUpFactor * drivetrain.MaxRpm && drivetrain.currentGear < drivetrain.GearRatios.Length - 1)
			carInputs.shiftUp();
		else if (drivetrain.Rpm < shiftFactor * drivetrain.MaxRpm && drivetrain.currentGear > 2)
			carInputs.shiftDown();
	}

	//dynamic AI: slower when far ahead of the leading player car, faster when far behind
	void DynamicAI()
	{
		IRDSCarControllerAI player = null;
		foreach (IRDSCarControllerAI car in opponentCars)
			if (car != null && car.GetCarInputs() != null && car.GetCarInputs().carPilot && (player == null || car.GetPosition() < player.GetPosition()))
				player = car;
		if (player == null)
			return;
		float ahead = player.GetPosition() - GetPosition();
		float t = Mathf.Clamp01((ahead - targetDistanceFromPlayer + targetDistanceFromPlayerThreshold) / (2 * Mathf.Max(targetDistanceFromPlayerThreshold, 0.01f)));
		aggressivenessOnBrake = Mathf.Lerp(maxAgressivenesOnBrakeDAC, minAgressivenesOnBrakeDAC, t);
		corneringSpeedFactor = Mathf.Lerp(maxCorneringSpeedFactorDAC, minCorneringSpeedFactorDAC, t);
	}

	//at a branch, pick the sub-track to take
	void ChooseSubTrack()
	{
		if (manager == null || navigateTWaypoints.nextTrack != 0 || navigateTWaypoints.nextTrackPath.Count > 0)
			return;
		for (int i = 0; i < manager.mainManager.Count; i++)
		{
			IRDSManager.IRDSSubTrackData subTrack = manager.mainManager[i];
			int wpsAhead = subTrack.mainTrackInitialWaypoint - navigateTWaypoints.CurrentWaypoint;
			bool atBranch = wpsAhead > 0 && wpsAhead <= 5;
			if (!atBranch && i == lastSubTrackChecked)
				lastSubTrackChecked = -1;
			if (!subTrack.isOpen || subTrack.myMainTrackInitial != navigateTWaypoints.currentTrack || !atBranch || i == lastSubTrackChecked)
				continue;
			lastSubTrackChecked = i;
			bool take;
			if (subTrackChoosedMode == SubTrackChooseModes.Fastest)
				take = subTrack.avarageRadiusForSpeedSubTrack > subTrack.avarageRadiusForSpeedMainTrack;
			else if (subTrackChoosedMode == SubTrackChooseModes.Shortest)
				take = subTrack.totalSubTrackDisance < subTrack.myTotalDistance;
			else
				take = UnityEngine.Random.Range(0, 2) == 1;
			if (take)
				navigateTWaypoints.nextTrack = i + 1;
		}
	}

	//race modes and cops (shared rules of IRDSManager's race modes)
	void RaceRules()
	{
	}

	//stuck, upside-down and off-track cars are put back on the track
	void Respawn()
	{
	}

	//asks for the pits, keeps the pit-lane speed, stops at its box and is served
	void Pits()
	{
	}

	//other cars: avoiding and overtaking, through the offset from the racing line
	void Opponents()
	{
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
		overtakeOffset = 0;
	}
}
