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
	private float cut;//how far right of its offset the car runs (the inside of a bend), smoothed
	private float[] cuts = new float[0];//that at each waypoint, learnt where the car drives its own line (while it moves off it, the difference is only its lag)
	private float besideLo, besideHi;//where the cars beside leave the car room, metres right of the line (Opponents)
	private float aimed;//the offset the car has had time to reach: the steering follows the offset about lookAheadDistance / speed late
	private float wheelBase;//from the front to the rear wheels
	private float rearAxle;//where the rear wheels are, along the car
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
		// A TotalLaps of 0 or less never ends the race by laps.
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
			// Placed half the car length ahead of the centre.
			az.position = GetCenter().position + transform.forward * BY / 2;
			az.rotation = transform.rotation;
		}
		//one max speed per waypoint, of the longest track the car can be on
		int waypointCount = 0;
		// Sized to the longest of the main track and the sub-tracks, so a waypoint index on any of
		// them fits BB and cuts.
		if (manager != null && manager.WaypointManager != null)
		{
			waypointCount = manager.WaypointManager.waypointsSerialized.Count;
			foreach (IRDSManager.IRDSSubTrackData subTrack in manager.mainManager)
				if (subTrack.waypointsSerialized != null)
					waypointCount = Mathf.Max(waypointCount, subTrack.waypointsSerialized.Count);
		}
		BB = new float[waypointCount];
		cuts = new float[waypointCount];
	}

	void Start()
	{
		UpdateOppQuantity();
		float front = 0, rear = 0;
		foreach (IRDSWheel wheel in GetComponentsInChildren<IRDSWheel>())
		{
			front = Mathf.Max(front, transform.InverseTransformPoint(wheel.transform.position).z);
			rear = Mathf.Min(rear, transform.InverseTransformPoint(wheel.transform.position).z);
		}
		// This is the spread of the wheels along the car. Without wheels on both sides of the
		// origin, half the car length is used.
		wheelBase = front > rear ? front - rear : BY / 2;
		rearAxle = rear;
		for (int i = 0; i < BB.Length && navigateTWaypoints != null && i < navigateTWaypoints.waypoints.Count; i++)
			BB[i] = GetMaxSpeed(i, navigateTWaypoints.radius[i], ref navigateTWaypoints.waypoints, ref navigateTWaypoints.bankedAngle);
		//Nav walks the line a waypoint a step from waypoint 0, as from the grid: a car that joins the race under way further on (an obstacle) starts it at the waypoint ahead of it
		if (IRDSStatistics.GetCanRace() && navigateTWaypoints != null && navigateTWaypoints.currentTrack == 0 && navigateTWaypoints.waypoints.Count > 1)
		{
			List<Transform> line = navigateTWaypoints.waypoints;
			int ahead = IRDSWPManager.GetNearWaytpointTrackLimit(transform, line, false);
			// Already past the nearest waypoint, so the next one is ahead.
			if (line[ahead].InverseTransformPoint(transform.position).z > 0)
				ahead = (ahead + 1) % line.Count;
			if (ahead != 0)
				navigateTWaypoints.SwitchTrack(0, false, ahead);
		}
		//the fuel and tyres a pit stop serves the car back to
		startFuel = drivetrain != null && drivetrain.fuelTankBody != null ? drivetrain.fuelTankBody.mass : 0;
		// Index 2 of the B and A coefficients is what the pits restore.
		startGrip = new Vector2[carInputs != null && carInputs.GetIRDSWheels() != null ? carInputs.GetIRDSWheels().Length : 0];
		for (int i = 0; i < startGrip.Length; i++)
			startGrip[i] = new Vector2(carInputs.GetIRDSWheels()[i].TireBCoefficients[2], carInputs.GetIRDSWheels()[i].TireACoefficients[2]);
	}

	void FixedUpdate()
	{
		// Reset every step before RaceRules, Pits, Opponents and Steering lower it. Each of them
		// only ever takes the minimum.
		speedCap = float.MaxValue;
		RaceRules();
		// RaceRules runs before this return, so the flag and the race modes are kept for flag
		// objects and network cars too.
		if (hitObject || isNetworkCar || carInputs == null || navigateTWaypoints == null || navigateTWaypoints.waypoints == null)
			return;
		float speed = carInputs.GetCarSpeed();
		// Example: LookAheadConst 10 and lookAheadFactor 1 look 40 m ahead at 30 m/s.
		lookAheadDistance = LookAheadConst + speed * lookAheadFactor;
		//a player's car: the AI drives only what the assists hand it, and all of it in the pits with the autopilot
		bool drivesAll = !carInputs.carPilot || (pitsAutopilot && navigateTWaypoints.onPits);
		carInputs.auto1 = drivesAll || autoBrake;
		carInputs.auto2 = drivesAll || autoSteering;
		carInputs.auto3 = drivesAll || autoThrottle;
		// AI cars wait braked on the grid until the race may start. A player car is not held here.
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
		float allowedSpeed = AllowedSpeed(speed);
		Opponents(allowedSpeed);

		float steer = Steering(speed);
		// This comes after Steering, which may lower speedCap when the car cannot turn off a limit
		// in time.
		allowedSpeed = Mathf.Min(allowedSpeed, speedCap);
		float throttle = 1, brake = 0;
		if (speed > allowedSpeed)
		{
			throttle = 0;
			// The brake grows with the overspeed. With fullAccelMargin 1, 0.5 m/s over brakes half
			// and 1 m/s over brakes in full. The margin counts as at least 0.5.
			brake = Mathf.Clamp01((speed - allowedSpeed) / Mathf.Max(fullAccelMargin, 0.5f));
		}
		else if (speed > allowedSpeed - fullAccelMargin)
			throttle = Mathf.Clamp01((allowedSpeed - speed) / Mathf.Max(fullAccelMargin, 0.01f));

		//drift: counter-steer by the angle past maxDriftAngle and ease the throttle
		//(the slip the whole body shares, at its centre and at the rear axle: in a bend the centre alone runs a little inside its heading without any drift)
		float slipAngle = Slip(body != null ? body.velocity : Vector3.zero), rearSlip = Slip(body != null ? body.GetPointVelocity(transform.TransformPoint(Vector3.forward * rearAxle)) : Vector3.zero);
		// The two slips count only when they share a sign, and then the smaller is kept, so a slip
		// that only the centre shows is not taken for a drift.
		slipAngle = slipAngle * rearSlip <= 0 ? 0 : Mathf.Abs(slipAngle) < Mathf.Abs(rearSlip) ? slipAngle : rearSlip;
		if (speed > 5 && Mathf.Abs(slipAngle) > maxDriftAngle)
		{
			// Example: 12° of slip with maxDriftAngle 5, factor 0.2 and a 30° maxSteerAngle adds
			// 0.2 * 7 / 30, about 0.047, toward the slip.
			steer += Mathf.Sign(slipAngle) * steeringDriftFactor * (Mathf.Abs(slipAngle) - maxDriftAngle) / Mathf.Max(carInputs.maxSteerAngle, 1);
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
			// The handbrake holds the car while it is served at the box or queued in the lane.
			carInputs.setHandBrakeInput(inPitLane && (pitStopTime >= 0 || queued) ? 1 : 0);
		}
		if (!overrideNitroInput && carInputs.auto3)
			carInputs.activateNitro = throttle >= 1 && allowedSpeed >= carInputs.GetTopSpeed() / 3.6f;
		if (drivetrain != null && !drivetrain.Automatic && carInputs.auto3)
			ShiftGears();
	}

	float Slip(Vector3 velocity)
	{
		Vector3 localVelocity = transform.InverseTransformDirection(velocity);
		// The absolute forward part keeps a car rolling backwards near 0° instead of near 180°.
		// The result lies in -90..90 degrees and is positive with the velocity to the right.
		return Mathf.Atan2(localVelocity.x, Mathf.Abs(localVelocity.z)) * Mathf.Rad2Deg;
	}

	//steering for Nav's look-ahead waypoint, plus the overtaking offset
	float Steering(float speed)
	{
		//in the pit lane Nav holds CurrentWaypoint where the lane leaves and leads by PitWaypoint
		Transform waypoint = inPitLane ? IRDSWPManager.pitWaypoints[navigateTWaypoints.PitWaypoint] : LookAheadWaypoint();
		//a cop steers for where its target is across the line once it is ahead within copBrakeRange, and follows the line to it before that
		Vector3 chased = copTarget != null ? transform.InverseTransformPoint(copTarget.transform.position) : Vector3.zero;
		float offset = inPitLane ? 0 : chased.z > 0 && chased.magnitude < copBrakeRange ? FromLine(copTarget).x : overtakeOffset;
		Vector3 target = transform.InverseTransformPoint(waypoint.position + waypoint.right * offset);
		//pursuit: the wheel angle that puts the car on an arc through the target, sharpened by speedSteeringFactor
		float wheelAngle = Mathf.Atan(speedSteeringFactor * wheelBase * Mathf.Sin(Mathf.Atan2(target.x, target.z)) / Mathf.Max(target.magnitude, 1)) * Mathf.Rad2Deg;
		float steer = wheelAngle / Mathf.Max(carInputs.maxSteerAngle, 1);
		//no further towards a track limit or a car beside that the car is at (over the last metre), and back from the one it moves towards before it runs past it:
		//heading across the track at an angle a, the car turns along it over v * v * (1 - cos a) / (corneringSpeedFactor * g) metres; slower where a track limit leaves less
		float lateral = FromLine(this).x, grip = Mathf.Max(corneringSpeedFactor, 0.1f) * -Physics.gravity.y;
		Vector3 velocity = body != null ? body.velocity : Vector3.zero;
		Transform previous = navigateTWaypoints.waypoints[navigateTWaypoints.PreviousNextWaypoint];
		// turn is the distance the car needs to turn along the line, since speed minus its
		// along-line part is v * (1 - cos a). Example: 20 m/s with 18 of it along the line and
		// grip 1.5 * 9.81 = 14.7 gives 20 * 2 / 14.7, about 2.7 m.
		float across = Vector3.Dot(velocity, previous.right), turn = speed * Mathf.Max(speed - Mathf.Abs(Vector3.Dot(velocity, previous.forward)), 0) / grip;
		float roomL = navigateTWaypoints.clampOffsetL + lateral - carInputs.carSize.size.x / 2 - sideMarginLimit, roomR = navigateTWaypoints.clampOffsetR - lateral - carInputs.carSize.size.x / 2 - sideMarginLimit;
		// left is the room toward the side the car moves to (the nearer of the track limit and a
		// car beside) less that turning distance. Below 0 the car gets there before it can
		// straighten.
		float room = across < 0 ? roomL : roomR, left = Mathf.Min(room, across < 0 ? lateral - besideLo : besideHi - lateral) - turn;
		if (!inPitLane && navigateTWaypoints.clampOffsetL + navigateTWaypoints.clampOffsetR > 0)//Nav measures the limits from the first waypoint passed on
		{
			//(where the line bends that way, turning with it at the car's radius is not further)
			int index = navigateTWaypoints.PreviousNextWaypoint;
			// +1 when the line bends right after the waypoint passed, -1 when it bends left.
			float bendSide = Mathf.Sign(previous.InverseTransformDirection(navigateTWaypoints.waypoints[(index + 1) % navigateTWaypoints.waypoints.Count].forward).x);
			// A car right of the line runs a smaller radius in a right bend.
			float radius = navigateTWaypoints.radius != null && index < navigateTWaypoints.radius.Length ? navigateTWaypoints.radius[index] - bendSide * lateral : float.MaxValue;
			// along is the part of the steering that only follows the bend, on the side being
			// steered.
			float bend = bendSide * Mathf.Atan(wheelBase / Mathf.Max(radius, 1)) * Mathf.Rad2Deg / Mathf.Max(carInputs.maxSteerAngle, 1), along = steer < 0 ? Mathf.Min(bend, 0) : Mathf.Max(bend, 0);
			if (Mathf.Abs(steer) > Mathf.Abs(along))
				steer = along + (steer - along) * Mathf.Clamp01(steer < 0 ? Mathf.Min(roomL, lateral - besideLo) : Mathf.Min(roomR, besideHi - lateral));
			if (left < 0)
			{
				//the wheel angle that turns it at that grip, in full from 0.2 m short
				float back = Mathf.Min(Mathf.Atan(wheelBase * grip / Mathf.Max(speed * speed, 1)) * Mathf.Rad2Deg / Mathf.Max(carInputs.maxSteerAngle, 1), 1) * Mathf.Clamp01(-left / 0.2f);
				// Moving left (across < 0), the car steers at least this far back to the right,
				// and the other way round.
				steer = across < 0 ? Mathf.Max(steer, back) : Mathf.Min(steer, -back);
				if (room < turn)
					speedCap = Mathf.Min(speedCap, speed * Mathf.Sqrt(Mathf.Clamp01(room / Mathf.Max(turn, 0.01f))));
			}
		}
		if (humanError != 0)
			steer += UnityEngine.Random.Range(-humanError, humanError);
		return Mathf.Clamp(steer, -1, 1);
	}

	//Nav's CurrentWaypoint, or, where a bend turns it past the car's side, the first waypoint before it lookAheadDistance away
	Transform LookAheadWaypoint()
	{
		List<Transform> waypoints = navigateTWaypoints.waypoints;
		// Searches from NextWaypoint up to, but not including, CurrentWaypoint.
		for (int i = navigateTWaypoints.NextWaypoint; i != navigateTWaypoints.CurrentWaypoint; i = (i + 1) % waypoints.Count)
			if (Vector3.Distance(waypoints[i].position, transform.position) >= lookAheadDistance)
				return waypoints[i];
		return waypoints[navigateTWaypoints.CurrentWaypoint];
	}

	//how hard the driver brakes: aggressivenessOnBrake times gravity
	float Deceleration(){return Mathf.Max(aggressivenessOnBrake, 0.1f) * -Physics.gravity.y;}

	//the speed the car may carry now, to be able to brake for every waypoint ahead
	float AllowedSpeed(float speed)
	{
		if (inPitLane)
			return float.MaxValue;//Nav's NextWaypoint counts pit-lane waypoints there; the pits cap the speed
		List<Transform> waypoints = navigateTWaypoints.waypoints;
		float deceleration = Deceleration();
		// Example: 30 m/s braking at 9.81 m/s² needs 900 / 19.62, about 46 m, plus the look-ahead.
		// Waypoints further than that cannot limit the speed now.
		float brakingDistance = speed * speed / (2 * deceleration) + lookAheadDistance;
		float allowed = float.MaxValue;
		float distance = 0;
		Vector3 last = transform.position;
		int index = navigateTWaypoints.PreviousNextWaypoint;//the waypoint just passed too: the car is still in its bend
		for (int i = 0; i < waypoints.Count && distance < brakingDistance; i++, index = (index + 1) % waypoints.Count)
		{
			if (i > 0)//the one just passed counts at the car, the ones ahead from the car on
			{
				distance += Vector3.Distance(last, waypoints[index].position);
				last = waypoints[index].position;
			}
			if (index < BB.Length && BB[index] > 0)
				allowed = Mathf.Min(allowed, Mathf.Sqrt(BB[index] * BB[index] + 2 * deceleration * Mathf.Max(distance - BY, 0)));
		}
		return copTarget != null ? allowed * copAgressivenessMultiplier : allowed;
	}

	public float GetMaxSpeed(int index, float radius, ref List<Transform> waypoints, ref float[] bankedAngle)
	{
		// The top speed goes from km/h to m/s. Without one, the speed is not limited here.
		float topSpeed = carInputs != null && carInputs.GetTopSpeed() > 0 ? carInputs.GetTopSpeed() / 3.6f : float.MaxValue;
		float bank = bankedAngle != null && index < bankedAngle.Length ? Mathf.Abs(bankedAngle[index]) * Mathf.Deg2Rad : 0;
		// The corner speed is sqrt(g * r * (corneringSpeedFactor + tan bank)), with the bank
		// capped at 1.2 rad. Example: r 50 m, factor 1.5 and no bank give sqrt(9.81 * 50 * 1.5),
		// about 27 m/s. A radius of 0 or less leaves only the top speed.
		float maxSpeed = radius > 0 ? Mathf.Sqrt(-Physics.gravity.y * radius * (corneringSpeedFactor + Mathf.Tan(Mathf.Min(bank, 1.2f)))) : topSpeed;
		IRDSSpeedLimits limit = waypoints != null && index < waypoints.Count ? waypoints[index].GetComponent<IRDSSpeedLimits>() : null;
		if (limit != null && limit.SpeedLimitValue > 0)
			maxSpeed = Mathf.Min(maxSpeed, limit.SpeedLimitValue);
		return Mathf.Min(maxSpeed, topSpeed);
	}

	//manual gearbox: shift up near the top of the rev range, down when the revs fall
	void ShiftGears()
	{
		// No shift while one is under way, or within ShiftSpeed seconds of the last one.
		if (Time.time - drivetrain.lastTimeShifted < drivetrain.ShiftSpeed || drivetrain.currentGear != drivetrain.gearWanted)
			return;
		// Shifts up only below the last gear ratio, and down only from above gear 2.
		if (drivetrain.Rpm > shiftUpFactor * drivetrain.MaxRpm && drivetrain.currentGear < drivetrain.GearRatios.Length - 1)
			carInputs.shiftUp();
		else if (drivetrain.Rpm < shiftFactor * drivetrain.MaxRpm && drivetrain.currentGear > 2)
			carInputs.shiftDown();
	}

	//dynamic AI: slower when far ahead of the leading player car, faster when far behind
	void DynamicAI()
	{
		IRDSCarControllerAI player = null;
		// The player car with the smallest position value is the one compared against.
		foreach (IRDSCarControllerAI car in opponentCars)
			if (car != null && car.GetCarInputs() != null && car.GetCarInputs().carPilot && (player == null || car.GetPosition() < player.GetPosition()))
				player = car;
		if (player == null)
			return;
		float ahead = player.GetPosition() - GetPosition();
		// t runs from 0 to 1 across targetDistanceFromPlayer ± the threshold. Example: with target
		// 0 and threshold 25, ahead of -25 gives the max settings, 0 gives halfway, and 25 or more
		// gives the min settings.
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
			// A branch counts when it is 1 to 5 waypoints ahead of CurrentWaypoint.
			bool atBranch = wpsAhead > 0 && wpsAhead <= 5;
			// Leaving the window releases the sub-track, so it is decided again the next time the
			// car comes to it.
			if (!atBranch && i == lastSubTrackChecked)
				lastSubTrackChecked = -1;
			if (!subTrack.isOpen || subTrack.myMainTrackInitial != navigateTWaypoints.currentTrack || !atBranch || i == lastSubTrackChecked)
				continue;
			// Decided once per approach, so Random does not draw again every physics step.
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
	private IRDSCarControllerAI copTarget;//the car a cop chases
	private bool atCheckPoint;//passing the next checkpoint or speed trap
	void RaceRules()
	{
		IRDSStatistics stats = IRDSStatistics.mainInstance;
		if (manager == null || stats == null || !IRDSStatistics.GetCanRace())
		{
			//what each car has at the start
			checkPointTimeLeft = manager != null ? manager.checkPointStartTime : 0;
			lastManStandingTimeLeft = manager != null ? manager.lastManStandingCounterTime : 0;
			return;
		}
		float raceTime = Time.time - IRDSStatistics.raceStartTime;
		List<IRDSCarControllerAI> drivers = stats.GetAllDriversList();
		if (hitObject && manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag)
		{
			//the flag: the first car whose centre comes within its length takes it, and the flag rides on the holder
			IRDSCarControllerAI holder = opponentCars.Find(car => car != null && car.haveTheFlag);
			// A car picks up the flag within its own length. A car already holding it keeps it.
			if (holder == null)
				holder = opponentCars.Find(car => car != null && !car.hitObject && Vector3.Distance(car.GetCenter().position, transform.position) < car.GetCarDepth());
			if (holder != null)
			{
				holder.haveTheFlag = true;
				// Raised by the holder's height so the flag sits on top of it.
				transform.position = holder.GetCenter().position + Vector3.up * holder.GetCarInputs().carSize.size.y;
			}
		}
		if (hitObject || endRace)
		{
			copTarget = null;//a finished car drives on
			return;
		}
		if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && drivers.Contains(this))
		{
			//each lap of the leader, or each lastManStandingCounterTime seconds, the last car still racing is out and keeps its place; the last car in wins
			List<IRDSCarControllerAI> racing = drivers.FindAll(car => !car.GetEndRace());
			// outCount is the number of cars ended before finishing every lap, that is, knocked
			// out. due is the number of laps the leader has completed.
			int outCount = drivers.FindAll(car => car.GetEndRace() && car.GetLap() <= IRDSStatistics.TotalLaps).Count, due = 0;
			foreach (IRDSCarControllerAI car in drivers)
				due = Mathf.Max(due, car.GetLap() - 1);
			if (manager.lastManStandingIsByTime)
			{
				// Example: a 30 s counter at a race time of 75 s gives due 2 and 15 s left.
				lastManStandingTimeLeft = manager.lastManStandingCounterTime - raceTime % manager.lastManStandingCounterTime;
				due = Mathf.FloorToInt(raceTime / manager.lastManStandingCounterTime);
			}
			racing.Sort((a, b) => a.GetPosition().CompareTo(b.GetPosition()));
			// Only the last car in position order goes out, and only while fewer cars are out than
			// due. The single car left also ends its race.
			if ((outCount < due && racing[racing.Count - 1] == this) || outCount == drivers.Count - 1)
			{
				// Example: with 8 cars and 3 out, the next one out is placed 5th; the winner, with
				// 7 out, is 1st.
				racePosition = drivers.Count - outCount;
				endRace = true;
			}
		}
		List<IRDSCheckPoints> checkPoints = manager.WaypointManager != null ? manager.WaypointManager.checkPoints : null;
		bool checkPointsMode = manager.raceModes == IRDSManager.RaceModes.CheckPoints;
		if ((checkPointsMode || manager.raceModes == IRDSManager.RaceModes.SpeedTrap) && checkPoints != null && checkPoints.Count > 0 && drivers.Contains(this) && navigateTWaypoints != null)
		{
			//passing the next checkpoint (inside its collider, or past its waypoint) adds its extra time, a speed trap the car's speed; then the following one is next
			IRDSCheckPoints checkPoint = checkPoints[currentCheckPoint % checkPoints.Count];
			// The waypoint test needs Nav's NextWaypoint one past the checkpoint's waypoint,
			// wrapping at the end of the line.
			bool passing = (checkPoint.thisCollider != null && checkPoint.thisCollider.bounds.Contains(GetCenter().position)) || GetCurrentWaypointS() == (checkPoint.myCheckPointWaypoint + 1) % navigateTWaypoints.waypoints.Count;
			if (passing && !atCheckPoint)
			{
				if (checkPointsMode)
					checkPointTimeLeft += checkPoint.checkPointExtraTime;
				else
					speedTrapPoints += carInputs.GetCarSpeed();
				currentCheckPoint = (currentCheckPoint + 1) % checkPoints.Count;
			}
			// Kept so a checkpoint counts on the step the car enters it, not on every step inside
			// it.
			atCheckPoint = passing;
			//the checkpoint time counts down; at 0 the car is out
			if (checkPointsMode && (checkPointTimeLeft = Mathf.Max(checkPointTimeLeft - Time.deltaTime, 0)) == 0)
				endRace = true;
		}
		if (!copMode)
			return;
		//cops: the flag holder, or a racer within copLockOnDistance, is the target; it is dropped further than copLockOnDistance + copBrakeRange (never the flag holder), or finished
		if (copTarget != null && (copTarget.GetEndRace() || (!copTarget.haveTheFlag && (copTarget.copMode || Vector3.Distance(copTarget.transform.position, transform.position) > copLockOnDistance + copBrakeRange))))
			copTarget = null;
		// The flag holder always becomes the target. Any other racer does so only when there is no
		// target, and the last one in range in opponentCars order wins.
		foreach (IRDSCarControllerAI car in opponentCars)
			if (car != null && !car.hitObject && car.GetCarInputs() != null && !car.GetEndRace() && (car.haveTheFlag || (copTarget == null && !car.copMode && Vector3.Distance(car.transform.position, transform.position) < copLockOnDistance)))
				copTarget = car;
		if (copTarget == null)
		{
			speedCap = copPatrolSpeed;//patrols the racing line
			return;
		}
		//it drives for the target (Steering) at up to copAgressivenessMultiplier times its usual speed (AllowedSpeed); ahead of it inside copBrakeRange it closes on it just faster than captureTheFlagHitStrength, to touch it
		Vector3 toTarget = copTarget.GetCenter().position - GetCenter().position;
		float targetSpeed = copTarget.GetCarInputs().GetCarSpeed();
		bool ahead = Vector3.Dot(transform.forward, toTarget) > 0;
		// Example: with the target at 20 m/s and captureTheFlagHitStrength 5, the cop may close at
		// 26 m/s.
		if (toTarget.magnitude < copBrakeRange && carInputs.GetCarSpeed() > targetSpeed && ahead)
			speedCap = targetSpeed + captureTheFlagHitStrength + 1;
		//a cop that hits the flag holder ahead of it at a closing speed above captureTheFlagHitStrength takes the flag
		if (copTarget.haveTheFlag && toTarget.magnitude < GetCarDepth() && ahead
			&& Vector3.Dot(body.velocity - copTarget.body.velocity, toTarget.normalized) > captureTheFlagHitStrength)
		{
			copTarget.haveTheFlag = false;
			haveTheFlag = true;
		}
	}

	//stuck, upside-down and off-track cars are put back on the track
	private float stuckTime, offTrackTime;//how long the car has been stuck, and off the track or upside down
	private Vector3 lastOnTrackPosition;
	//due to be put back, until it is (its spot may not be clear yet)
	bool Waiting(){return respawn && (!carInputs.carPilot || alwaysRespawn) && (stuckTime >= unstuckTime || offTrackTime >= respawnTimer);}
	void Respawn()
	{
		// Upside down counts as off the track.
		bool off = !carInputs.GetOnTrack() || transform.up.y < 0;
		if (!off)
			lastOnTrackPosition = transform.position;
		//not in the pits, where a car stops at its box; stuck only counts once the race has started
		stuckTime = carInputs.GetCarSpeed() < 1 && IRDSStatistics.GetCanRace() && !navigateTWaypoints.onPits ? stuckTime + Time.deltaTime : 0;
		// Off-track time does not count in the pits, and it resets on the first step back on the
		// track.
		offTrackTime = off && !navigateTWaypoints.onPits ? offTrackTime + Time.deltaTime : 0;
		if (!Waiting())
			return;
		//at its waypoint or where it left the track, above it, facing along the racing line, once no car is on the spot or a second behind it
		//(cars waiting for the same spot are put back one after another)
		Transform waypoint = navigateTWaypoints.waypoints[GetCurrentWaypointS()];
		Vector3 spot = (respawnAtWP ? waypoint.position : lastOnTrackPosition) + Vector3.up * respawnHeight;
		foreach (IRDSCarControllerAI car in opponentCars)
		{
			if (car == null || car.hitObject || car.carInputs == null || !car.gameObject.activeInHierarchy || (car.Waiting() && car.GetCurrentWaypointS() == GetCurrentWaypointS()))
				continue;
			// Other cars are measured in the waypoint's frame, with x across the line and z along
			// it.
			Vector3 from = Quaternion.Inverse(waypoint.rotation) * (car.transform.position - spot);
			float length = (BY + car.BY) / 2 + lengthMargin;
			// The spot is clear only outside a box around it: half the two widths plus sideMargin
			// across, and from length ahead to length plus one second of the other car's speed
			// behind. Example: BY 4 each, lengthMargin 0.5 and 20 m/s block from 4.5 m ahead to
			// 24.5 m behind.
			if (Mathf.Abs(from.x) < (CarWidth(this) + CarWidth(car)) / 2 + sideMargin && from.z < length && from.z > -length - car.carInputs.GetCarSpeed())
				return;
		}
		transform.rotation = waypoint.rotation;
		transform.position = spot;
		if (body != null)
		{
			// Velocity and spin are replaced, so the car leaves the spot at respawnSpeed along the
			// line.
			body.velocity = transform.forward * respawnSpeed;
			body.angularVelocity = Vector3.zero;
		}
		stuckTime = offTrackTime = 0;
		// The overtaking offset starts from the racing line again.
		ResetOvertakeOffsets();
	}

	//asks for the pits, keeps the pit-lane speed, stops at its box and is served
	private float startFuel, pitStopTime = -1, pitServiceTime = 3;//the fuel tank's mass at the start; since when the car is held at its box
	private Vector2[] startGrip;//each wheel's longitudinal and lateral stiffness at the start
	private bool inPitLane;//Nav drives the pit lane: it leads by PitWaypoint
	private bool queued;//held nearly stopped behind a car in the pit lane (Opponents)
	private bool toPits;//on Nav's pit branch, in the lane or on the way to it
	void Pits()
	{
		IRDSWheel[] wheels = carInputs.GetIRDSWheels();
		Rigidbody tank = drivetrain != null ? drivetrain.fuelTankBody : null;
		//an AI car asks for the pits when a worn tyre's grip or its fuel left falls under its setting
		bool low = tank != null && startFuel > 0 && tank.mass / startFuel < fuelLoadPercentage;
		// Fuel is low under fuelLoadPercentage of its start mass; with 0.1, 60 falling under 6. A
		// tyre counts only with wear on, against its initial stiffness.
		for (int i = 0; wheels != null && i < wheels.Length; i++)
			low |= wheels[i].WearEnabled && wheels[i].TireBCoefficients[2] / wheels[i].InitialBStiffness < tyreChangePercentage;
		// Only AI cars ask, once per race, and only where the track has a pit lane.
		if (low && !alreadyPit && !carInputs.carPilot && manager != null && manager.WaypointManager != null && manager.WaypointManager.hasPitLane)
			carInputs.SetGoPits(true);
		//Nav's pit branch: it holds CurrentWaypoint where the lane leaves, and is in the lane once onPits
		bool pitBranch = carInputs.GetGoPits() && carInputs.GetDrivetrain() != null && navigateTWaypoints.currentTrack == 0 && navigateTWaypoints.CurrentWaypoint == IRDSWPManager.segmentTotalStatic;
		inPitLane = pitBranch && navigateTWaypoints.onPits;
		toPits = pitBranch;
		if (!pitBranch)
			return;
		//a little under the pit-lane limit (the throttle answers late), down to it a car length before the lane (Nav's lane starts past the waypoint before segmentTotal)
		float deceleration = Deceleration() / 2, pitSpeed = 0.95f * IRDSWPManager.GetPitMaxSpeed();
		List<Transform> line = navigateTWaypoints.waypoints;
		// This is the signed distance before the waypoint preceding segmentTotalStatic; adding
		// line.Count keeps the index from going negative. It is 0 in the lane.
		float toLane = inPitLane ? 0 : -line[(IRDSWPManager.segmentTotalStatic + line.Count - 1) % line.Count].InverseTransformPoint(GetCenter().position).z;
		// Example: a pit limit of 20 gives 19 m/s. At half of 9.81 m/s², 50 m before the lane with
		// BY 4, that allows sqrt(361 + 4.9 * 92), about 28.5 m/s.
		speedCap = Mathf.Min(speedCap, Mathf.Sqrt(pitSpeed * pitSpeed + 2 * deceleration * Mathf.Max(toLane - BY, 0)));
		// Drive-throughs and cars already served only keep the pit speed.
		if (!inPitLane || driveThroughPits || alreadyPit)
			return;
		//stops at its box, held there by the handbrake while it is served, and drives on
		//(under 1 m/s the automatic gearbox takes the brake for reverse: there the brake is left off)
		float toBox = -IRDSWPManager.pitWaypoints[Mathf.Clamp(GetMyPit(), 0, IRDSWPManager.pitWaypoints.Count - 1)].InverseTransformPoint(GetCenter().position).z;
		// The car brakes to 0 at the box. Under 1 m/s its own speed is allowed, so the cap never
		// calls for the brake there.
		speedCap = Mathf.Min(speedCap, Mathf.Max(Mathf.Sqrt(2 * deceleration * Mathf.Max(toBox, 0)), carInputs.GetCarSpeed() < 1 ? carInputs.GetCarSpeed() : 0));
		// Within 1 m of the box, or past it, and nearly stopped.
		bool atBox = toBox <= 1 && carInputs.GetCarSpeed() < 1;
		// Latched on the first step at the box. Leaving the box resets it to -1, which also
		// releases the handbrake.
		pitStopTime = atBox ? (pitStopTime < 0 ? Time.time : pitStopTime) : -1;
		if (!atBox || Time.time - pitStopTime < pitServiceTime)
			return;
		if (tank != null)
			tank.mass = startFuel;
		// After pitServiceTime seconds at the box, the fuel and each wheel's grip go back to their
		// start values.
		for (int i = 0; wheels != null && i < wheels.Length && i < startGrip.Length; i++)
		{
			wheels[i].TireBCoefficients[2] = startGrip[i].x;
			wheels[i].TireACoefficients[2] = startGrip[i].y;
		}
		alreadyPit = true;
		pitStopTime = -1;
	}

	//other cars: avoiding and overtaking, through the offset from the racing line
	//(lateral positions in metres right of the racing line; the increments are fractions of the track's half-width per physics step)
	void Opponents(float allowed)//allowed: what I may drive here, held up by no one
	{
		IRDSNavigateTWaypoints nav = navigateTWaypoints;
		int n = obstacles.Count, last = nav.waypoints.Count - 1, target = -1;
		float mySpeed = carInputs.GetCarSpeed(), deceleration = Deceleration();
		besideLo = float.MinValue;
		besideHi = float.MaxValue;
		queued = false;
		if (toPits)
		{
			//in the pit lane or on the way to it: behind a car ahead of me there, no faster than lets me settle 0.15 s behind it, braking at half my rate as for the box
			//(nearly stopped, the handbrake holds the car: below 1 m/s the brake selects reverse)
			float myProgress = PitProgress(this);
			for (int i = 0; i < n; i++)
			{
				IRDSCarControllerAI car = obstacles[i].vars;
				float d = car != null && car.toPits && car.navigateTWaypoints != null && car.gameObject.activeInHierarchy ? PitProgress(car) - myProgress : -1;
				if (d <= 0 || d > frontCollisionDistance)
					continue;
				float speed = car.carInputs.GetCarSpeed();
				// This uses deceleration, not 2 * deceleration, hence the half rate. The gap is
				// half the two lengths, plus lengthMargin, plus 0.15 s at my speed.
				float follow = Mathf.Sqrt(Mathf.Max(speed * speed + deceleration * (d - (BY + car.BY) / 2 - lengthMargin - mySpeed * 0.15f), 0));
				speedCap = Mathf.Min(speedCap, Mathf.Max(follow, mySpeed < 1 ? mySpeed : 0));
				// queued sets the handbrake: held behind a car at under 1 m/s.
				queued |= follow < 1 && mySpeed < 1;
			}
		}
		if (nav.onPits || nav.SegmentDistanceFromStart == null || last < 1)
			return;
		int here = nav.PreviousNextWaypoint;
		Vector3 me = FromLine(this);
		float trackLength = TrackLength(nav), myTrackProgress = Progress(this), myLat = me.x, width = CarWidth(this), myWidthAcross = WidthAcross(this, nav);
		// aimed closes on overtakeOffset over the time the car takes to run lookAheadDistance.
		// Example: a 0.02 s step at 30 m/s over 40 m moves it 1.5 % of the way.
		aimed += (overtakeOffset - aimed) * Mathf.Clamp01(Time.deltaTime * mySpeed / Mathf.Max(lookAheadDistance, 1));
		// The cut at this waypoint is learnt only while the car drives its own line, with both the
		// offset and aimed within 0.1 m. Each step moves it 10 % toward what the car did.
		if (here < cuts.Length && Mathf.Abs(overtakeOffset) < 0.1f && Mathf.Abs(aimed) < 0.1f)
			cuts[here] += (myLat - overtakeOffset - cuts[here]) * 0.1f;
		cut += ((here < cuts.Length ? cuts[here] : 0) - cut) * 0.1f;
		//the room inside the track limits, and what the cars beside leave of it
		float lo = -nav.clampOffsetL + width / 2 + sideMarginLimit, hi = nav.clampOffsetR - width / 2 - sideMarginLimit;
		// On a track narrower than the car plus its margins, both bounds meet in the middle.
		if (lo > hi)
			lo = hi = (lo + hi) / 2;
		float sideLo = lo, sideHi = hi, sideRate = 0;
		float[] along = new float[n], lat = new float[n], need = new float[n];
		for (int i = 0; i < n; i++)
		{
			IRDSobstaclesInRange o = obstacles[i];
			IRDSCarControllerAI car = o.vars;
			IRDSNavigateTWaypoints other = car != null ? car.navigateTWaypoints : null;
			// Reset every step, so a car out of range keeps no neighbours, weights or free space
			// from an earlier step.
			o.obstacleToLeftIndex = o.obstacleToRightIndex = -1;
			o.distanceWeight = o.sideWeight = 0;
			o.freeSpaceOnLeft = o.freeSpaceOnRight = false;
			// NaN marks a car left out this step, and every later loop skips it.
			along[i] = float.NaN;
			if (other != null && !car.hitObject && car.gameObject.activeInHierarchy && (other.onPits || other.currentTrack == nav.currentTrack) && Mathf.Abs(car.transform.position.y - transform.position.y) <= heightMargin)
			{
				//how far ahead of me along the track (behind when negative), how far right of the line, the clearance I need from it
				//(a car in the pit lane, where Nav counts the lane's waypoints, from where it is by my waypoint)
				Vector3 from = other.onPits ? nav.waypoints[here].InverseTransformPoint(car.GetCenter().position) : FromLine(car);
				// Track distances wrap to within half a lap. Example: on a 1000 m lap, me at 990
				// and the car at 10 give 20 m ahead, not 980 m behind.
				float d = other.onPits ? from.z - me.z : Mathf.Repeat(Progress(car) - myTrackProgress + trackLength / 2, trackLength) - trackLength / 2;
				if (d <= frontCollisionDistance && d >= -backCollisionDistance)
				{
					along[i] = d;
					lat[i] = from.x;
					need[i] = (myWidthAcross + WidthAcross(car, other.onPits ? nav : other) + car.BY * Mathf.Min(Mathf.Abs(d) / Mathf.Max(nav.radius[nav.PreviousNextWaypoint], 1), 1)) / 2 + sideMargin;//in a bend it is turned to me by d / radius: its length reaches across too, as do ours turned across the line
					// distanceWeight is 1 when level with me and 0 at the edge of the range, in
					// front or behind.
					o.distanceWeight = 1 - Mathf.Abs(d) / (d > 0 ? frontCollisionDistance : backCollisionDistance);
					o.sideWeight = (lat[i] - myLat) / need[i];
				}
			}
			obstacles[i] = o;
		}
		for (int i = 0; i < n; i++)
		{
			if (float.IsNaN(along[i]))
				continue;
			IRDSobstaclesInRange o = obstacles[i];
			float beside = (BY + o.vars.BY) / 2 + lengthMargin, speed = o.vars.carInputs.GetCarSpeed();
			//its nearest neighbours left and right in its row, and whether I fit beside it
			for (int j = 0; j < n; j++)
				if (j != i && !float.IsNaN(along[j]) && Mathf.Abs(along[j] - along[i]) < beside)
				{
					// Neighbours come only from cars within half the two lengths plus lengthMargin
					// along the track. A car at the same lateral position counts as right.
					if (lat[j] < lat[i] && (o.obstacleToLeftIndex < 0 || lat[j] > lat[o.obstacleToLeftIndex]))
						o.obstacleToLeftIndex = j;
					if (lat[j] >= lat[i] && (o.obstacleToRightIndex < 0 || lat[j] < lat[o.obstacleToRightIndex]))
						o.obstacleToRightIndex = j;
				}
			// There is free space on a side when the car's clearance reaches neither the track
			// bound nor the clearance of the next car on that side.
			o.freeSpaceOnLeft = lat[i] - need[i] >= (o.obstacleToLeftIndex < 0 ? lo : lat[o.obstacleToLeftIndex] + need[o.obstacleToLeftIndex]);
			o.freeSpaceOnRight = lat[i] + need[i] <= (o.obstacleToRightIndex < 0 ? hi : lat[o.obstacleToRightIndex] - need[o.obstacleToRightIndex]);
			obstacles[i] = o;
			//ahead and not clear of it sideways, now or on my way across to where I am when I reach it (within a second):
			//no faster than lets me settle 0.15 s behind it (boxed in, that is about its speed)
			float closing = body != null && o.vars.body != null ? Vector3.Dot(body.velocity - o.vars.body.velocity, nav.waypoints[here].right) : 0;//how fast I move across to its right
			float held = float.MaxValue, moved = myLat + closing * Mathf.Clamp01(along[i] / Mathf.Max(mySpeed - speed, 0.1f));
			if (along[i] > 0 && Mathf.Abs(lat[i] - Mathf.Clamp(lat[i], Mathf.Min(myLat, moved), Mathf.Max(myLat, moved))) < need[i] - sideMargin && o.vars != copTarget)//a cop closes on its target
				speedCap = Mathf.Min(speedCap, held = Mathf.Sqrt(Mathf.Max(speed * speed + 2 * deceleration * (along[i] - beside - mySpeed * 0.15f), 0)));
			// A car behind counts as beside when the speed difference would bring it level within
			// a second.
			if ((Mathf.Abs(along[i]) < beside || (along[i] < 0 && along[i] + speed - mySpeed > -beside)) && o.vars != copTarget && o.vars.copTarget != this)//a cop and its target do not keep off each other
			{
				//beside me, or within a second of it: keep off its side, and off where it moves across to within half a second; harder when already touching
				if (lat[i] < myLat)
					sideLo = Mathf.Max(sideLo, lat[i] + need[i] - Mathf.Min(closing, 0) * 0.5f);
				else
					sideHi = Mathf.Min(sideHi, lat[i] - need[i] - Mathf.Max(closing, 0) * 0.5f);
				// sideRate is how fast the offset may move off that car. It is collisionSideFactor
				// times more once inside the clearance.
				sideRate = Mathf.Max(sideRate, overtakeOffsetIncrementMax * sideAvoidingFactor * (Mathf.Abs(lat[i] - myLat) < need[i] - sideMargin ? collisionSideFactor : 1));
			}
			else if (along[i] > 0 && (target < 0 || along[i] < along[target]) && (mySpeed - speed > overtakeSpeedDifference || held < allowed))
				target = i;//the car to pass: the nearest one ahead that is slower or holds me under what I may drive
		}
		float goal = 0, rate = backToLineIncrement;
		if (target >= 0)
		{
			//pass it through the gap of its row with the most room nearest where I am and where the line takes me (cut), as near that as the gap lets me
			//(between two cars only three-wide); where the line is clear of it, that is the line
			List<int> row = new List<int>();
			for (int j = 0; j < n; j++)
				if (along[j] > 0 && Mathf.Abs(along[j] - along[target]) < (obstacles[j].vars.BY + obstacles[target].vars.BY) / 2 + lengthMargin)
					row.Add(j);
			row.Sort((a, b) => lat[a].CompareTo(lat[b]));
			float best = float.MinValue;
			goal = overtakeOffset;
			//pulled out of its wake already: that side, while it has room
			int t = row.IndexOf(target), side = Mathf.Abs(myLat - lat[target]) >= need[target] - sideMargin ? (int)Mathf.Sign(myLat - lat[target]) : 0;
			// The first pass looks only at gaps on that side. If none fits, side 0 lets the second
			// pass take any gap.
			for (int pass = 0; pass < 2 && best == float.MinValue; pass++, side = 0)
			for (int k = 0; k <= row.Count; k++)
			{
				// Gap k lies between row[k-1] and row[k]. The outer gaps run to the track bound or
				// to the nearest car beside.
				float from = k > 0 ? lat[row[k - 1]] + need[row[k - 1]] : Mathf.Max(lo, sideLo), to = k < row.Count ? lat[row[k]] - need[row[k]] : Mathf.Min(hi, sideHi);
				// x is the spot nearest cut where the car fits, or the gap's middle when the gap
				// is narrower than the car.
				float room = to - from, x = Mathf.Clamp(cut, from + Mathf.Min(room, width) / 2, to - Mathf.Min(room, width) / 2);
				// Inner gaps count only with threeWideStyle. side * (k - t - 0.5) keeps the gaps
				// right of the target for side 1 and left of it for -1. A gap scores its room less
				// how far x lies from me and from cut.
				if (room >= 0 && (threeWideStyle || k == 0 || k == row.Count) && side * (k - t - 0.5f) >= 0 && room - Mathf.Abs(x - myLat) - Mathf.Abs(x - cut) > best)
				{
					best = room - Mathf.Abs(x - myLat) - Mathf.Abs(x - cut);
					goal = x - cut;
				}
			}
			// With no move needed, the offset drifts back at backToLineIncrement.
			if (goal != 0)
				rate = Mathf.Lerp(overtakeOffsetIncrementMin, overtakeOffsetIncrementMax, obstacles[target].distanceWeight) * overtakeFactor;
		}
		// The goal is never past the cars beside.
		goal = Mathf.Clamp(goal, Mathf.Min(sideLo, sideHi) - cut, Mathf.Max(sideLo, sideHi) - cut);
		float halfTrack = (nav.clampOffsetL + nav.clampOffsetR) / 2;
		// Rates are fractions of the half-width per step. Example: 0.03 on a 12 m track moves the
		// offset at most 0.18 m a step.
		overtakeOffset += Mathf.Clamp(goal - overtakeOffset, -rate * halfTrack, rate * halfTrack);
		//keep off the cars beside (between two, in the middle), and inside the track limits
		besideLo = sideLo;
		besideHi = sideHi;
		// Squeezed between two cars with no room, the car aims for the middle between them.
		float keep = sideLo <= sideHi ? Mathf.Clamp(overtakeOffset, sideLo - cut, sideHi - cut) : (sideLo + sideHi) / 2 - cut;
		// The track bounds are applied last, so they win over the cars beside.
		overtakeOffset = Mathf.Clamp(overtakeOffset + Mathf.Clamp(keep - overtakeOffset, -sideRate * halfTrack, sideRate * halfTrack), Mathf.Max(lo, lo - cut) + Mathf.Max(lo - myLat, 0), Mathf.Min(hi, hi - cut) - Mathf.Max(myLat - hi, 0));
	}
	//a lap of the track nav drives: to its last waypoint, and on to the first
	float TrackLength(IRDSNavigateTWaypoints nav){int last = nav.waypoints.Count - 1; return nav.SegmentDistanceFromStart[last] + Vector3.Distance(nav.waypoints[last].position, nav.waypoints[0].position);}
	float Progress(IRDSCarControllerAI car){return car.navigateTWaypoints.SegmentDistanceFromStart[car.navigateTWaypoints.PreviousNextWaypoint] + FromLine(car).z;}
	//where a car is from the waypoint it has passed (on its way into the pit lane Nav leaves RelativeWaypointPositionPrevious as it was)
	Vector3 FromLine(IRDSCarControllerAI car){return car.navigateTWaypoints.waypoints[car.navigateTWaypoints.PreviousNextWaypoint].InverseTransformPoint(car.GetCenter().position);}
	//metres along the pit lane (Nav's NextWaypoint counts its waypoints there; before it, along the track from where the lane leaves it)
	float PitProgress(IRDSCarControllerAI car)
	{
		List<Transform> lane = IRDSWPManager.pitWaypoints;
		IRDSNavigateTWaypoints nav = car.navigateTWaypoints;
		if (!nav.onPits)
		{
			float length = TrackLength(nav);
			// Before the lane, this is the distance along the track from where the lane leaves,
			// wrapped to within half a lap and negative while still short of it.
			return Mathf.Repeat(Progress(car) - nav.SegmentDistanceFromStart[IRDSWPManager.segmentTotalStatic % nav.waypoints.Count] + length / 2, length) - length / 2;
		}
		// In the lane, this is the metres along the lane's waypoints up to NextWaypoint, plus the
		// car's distance from it.
		int next = Mathf.Clamp(nav.NextWaypoint, 0, lane.Count - 1);
		float progress = lane[next].InverseTransformPoint(car.GetCenter().position).z;
		for (int i = 0; i < next; i++)
			progress += Vector3.Distance(lane[i].position, lane[i + 1].position);
		return progress;
	}
	float CarWidth(IRDSCarControllerAI car){return car.carInputs != null && car.carInputs.carSize.size.x > 0 ? car.carInputs.carSize.size.x : 2;}
	//the width a car takes across the track, turned from the line by its heading (at the waypoint nav has passed)
	float WidthAcross(IRDSCarControllerAI car, IRDSNavigateTWaypoints nav)
	{
		Vector3 heading = nav.waypoints[nav.PreviousNextWaypoint].InverseTransformDirection(car.transform.forward);
		float turned = Mathf.Atan2(Mathf.Abs(heading.x), Mathf.Abs(heading.z));
		// Example: a car 2 m wide and 4.5 m long, turned 10°, takes 2 * 0.985 + 4.5 * 0.174, about
		// 2.75 m.
		return CarWidth(car) * Mathf.Cos(turned) + car.BY * Mathf.Sin(turned);
	}

	//takes in the cars of the race it does not know yet (an obstacle added too) and rebuilds what the AI keeps of each opponent, after opponentCars changed
	public void UpdateOppQuantity()
	{
		if (manager != null)
		{
			foreach (IRDSCarControllerAI car in manager.OpponentsVar)
				if (car != this && car != null && !opponentCars.Contains(car))
					opponentCars.Add(car);
		}
		// This also drops destroyed cars and the car itself.
		opponentCars.RemoveAll(car => car == null || car == this);
		// obstacles holds one entry per opponent, in opponentCars order.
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
