/*
 * Tracks where an AI car is along a waypoint circuit. Each physics step measures the car in the
 * local frames of waypoints and advances the current, next and lap indices from that. It also
 * refreshes a window of GetMaxSpeed results in controllerAI.BB ahead of the car, counts laps and
 * sets the wrong-way flag. Waypoint lists and their parallel arrays come from the scene's
 * IRDSManager in Awake and Start, and SwitchTrack swaps them when the car enters or leaves a
 * branch track. The pit lane is followed separately through IRDSWPManager.pitWaypoints. Each
 * frame, Update turns the indices and local positions last written by FixedUpdate into the value
 * passed to controllerAI.SetPosition.
 */
using UnityEngine;
using System.Collections.Generic;


public class IRDSNavigateTWaypoints : MonoBehaviour 
{
	public bool DrawDebugLines;
	
	/// <summary>
	/// Each LocalPos is a point on the car (its transform, GetCenter() or controllerAI.az)
	/// expressed in some waypoint's local frame. So z &gt; 0 means that point lies ahead of the
	/// waypoint along its forward axis, and x is the sideways offset.
	/// </summary>
	public Vector3 CurrentWaypointLocalPos = Vector3.zero;
	public Vector3 CurrentRightLocalPos = Vector3.zero;
	public Vector3 CurrentLeftLocalPos = Vector3.zero;
	public Vector3 NextRightLocalPos = Vector3.zero;
	public Vector3 NextLeftLocalPos = Vector3.zero;
	public Vector3 NextLocalPos = Vector3.zero;
	public Vector3 LapLocalPos = Vector3.zero;
	public Vector3 AiRightLocalPos = Vector3.zero;
	public Vector3 AiLeftLocalPos = Vector3.zero;
	
	/// <summary>
	/// Indices into the active waypoints list. SwitchTrack sets all of them to the same value
	/// together. NextWaypoint and CurrentWaypoint advance on different distance tests, and
	/// LapWaypoint is used only for lap counting.
	/// </summary>
	public int CurrentWaypoint;
	public int PreviousWaypoint;
	public int NextWaypoint;
	public int PreviousNextWaypoint;
	/// <summary>
	/// Indices into waypointsRight and waypointsLeft, looked up through
	/// managerCurrentWaypointRight/Left for the matching centre waypoint.
	/// </summary>
	public int CurrentRightIndex;
	public int CurrentLeftIndex;
	public int NextRightIndex;
	public int NextLeftIndex;
	public int LapWaypoint;
	public int PitLapWaypoint;
	/// <summary>
	/// Index into IRDSWPManager.pitWaypoints while following the pit route; it is reset to 0 when
	/// the end of that list is passed.
	/// </summary>
	public int PitWaypoint;
	public float NavigationOffset;
	/// <summary>
	/// 0 means the main track; a value n &gt; 0 selects iRDSManager.mainManager[n-1].
	/// </summary>
	public int currentTrack;
	public int nextTrack;
	/// <summary>
	/// Planned branch tracks filled by AddNextTrackToPath. The last element is the next branch to
	/// enter, and SwitchTrack removes it on entry.
	/// </summary>
	public List<int> nextTrackPath = new List<int>();
	
	/// <summary>
	/// The window from lastWaypointsForSpeed up to, but not including, currentWaypointsForSpeed is
	/// recomputed in BB; when the start is past the end the window wraps around the list.
	/// </summary>
	public int lastWaypointsForSpeed;
	public int currentWaypointsForSpeed;
	
	
	private Transform thisTransform;
	private IRDSCarControllerAI controllerAI;
	private IRDSCarControllInput controlInput;
	
	private IRDSManager iRDSManager;
	public IRDSManager GetManager() {
		return iRDSManager;
	}
	/// <summary>
	/// A manager assigned here before Start is used there; Awake only searches the scene when none
	/// has been set.
	/// </summary>
	public void SetManager(IRDSManager val) {
		iRDSManager = val;
	}
	
	
	public List<Transform> waypoints;
	public List<Transform> waypointsRight;
	public List<Transform> waypointsLeft;
	/// <summary>
	/// Arrays indexed in step with the active waypoints list; they are always replaced together
	/// whenever the active track changes.
	/// </summary>
	public float[] SegmentDistanceFromStart;
	public int[] managerCurrentWaypointLeft;
	public int[] managerCurrentWaypointRight;
	public float[] radius;
	public float[] radiusHill;
	public float[] bankedAngle;
	
	
	/// <summary>
	/// The car centre in the frame of PreviousNextWaypoint. A negative z makes NextWaypoint step
	/// back, and Update uses its z to interpolate between waypoints.
	/// </summary>
	public Vector3 RelativeWaypointPositionPrevious;
	
	
	/// <summary>
	/// Largest sideways |x| from LapWaypoint at which passing it still advances the lap index; 0
	/// turns the check off.
	/// </summary>
	public float lapCounterWidth = 50;
	/// <summary>
	/// Absolute sideways distance from the current centre waypoint to its left and right limit
	/// waypoints, refreshed whenever CurrentWaypoint moves.
	/// </summary>
	public float clampOffsetL;
	public float clampOffsetR;
	
	/// <summary>
	/// onPits becomes true once NextWaypoint indexes pitWaypoints. countedLapOnPits stops the pit
	/// exit from counting a lap already counted inside the pit lane.
	/// </summary>
	public bool onPits;
	public bool countedLapOnPits;
	
	/// <summary>
	/// Finds a manager when none was set and fills in its WaypointManager, then copies the
	/// main-track references so they exist before any Start runs. bankedAngle is taken only in
	/// Start.
	/// </summary>
	void Awake()
	{
		if(iRDSManager == null)
		{
			iRDSManager = FindObjectOfType(typeof (IRDSManager)) as IRDSManager;
		}
		
		if(iRDSManager != null && iRDSManager.WaypointManager == null)
		{
			iRDSManager.WaypointManager = FindObjectOfType(typeof (IRDSWPManager)) as IRDSWPManager;
		}
		
		
		thisTransform = transform;
		controllerAI = GetComponent<IRDSCarControllerAI>();
		controlInput = GetComponent<IRDSCarControllInput>();
		
		if(iRDSManager != null && iRDSManager.WaypointManager != null)
		{
			waypoints = iRDSManager.WaypointManager.waypointsSerialized;
			waypointsRight = iRDSManager.WaypointManager.waypointsRightSerialized;
			waypointsLeft = iRDSManager.WaypointManager.waypointsLeftSerialized;
			SegmentDistanceFromStart = iRDSManager.WaypointManager.SegmentDistanceFromStart1;
			managerCurrentWaypointLeft = iRDSManager.WaypointManager.currentWaypointLeft1;
			managerCurrentWaypointRight = iRDSManager.WaypointManager.currentWaypointRight1;
			radius = iRDSManager.WaypointManager.radius1;
			radiusHill = iRDSManager.WaypointManager.radiusHill1;
		}
  
	}
	
	
	
	// Use this for initialization
	void Start () 
	{
		if(controllerAI == null)
		{
			controllerAI = GetComponent<IRDSCarControllerAI>();
		}
		
		if(controlInput == null)
		{
			controlInput = GetComponent<IRDSCarControllInput>();
		}
		
		waypoints = iRDSManager.WaypointManager.waypointsSerialized;
		waypointsRight = iRDSManager.WaypointManager.waypointsRightSerialized;
		waypointsLeft = iRDSManager.WaypointManager.waypointsLeftSerialized;
		SegmentDistanceFromStart = iRDSManager.WaypointManager.SegmentDistanceFromStart1;
		managerCurrentWaypointLeft = iRDSManager.WaypointManager.currentWaypointLeft1;
		managerCurrentWaypointRight = iRDSManager.WaypointManager.currentWaypointRight1;
		radius = iRDSManager.WaypointManager.radius1;
		radiusHill = iRDSManager.WaypointManager.radiusHill1;
		bankedAngle = iRDSManager.WaypointManager.bankedAngle1;
		
	}
	
	
	
	/// <summary>
	/// Navigation runs first so that CheckWrongWay reads the NextWaypoint chosen in this same step.
	/// </summary>
	void FixedUpdate () 
	{
		NavigateToWaypoints();
		
		CheckWrongWay();
		
	}
	
	
	/// <summary>
	/// Makes track trackToNumber active and puts every index at wpNumber. Track 0 always succeeds.
	/// A branch fails only when it is not open and is not being returned to; a failure clears
	/// nextTrackPath and returns false.
	/// </summary>
	public bool SwitchTrack(int trackToNumber, bool returningFromSubtrack, int wpNumber) 
	{
		if(trackToNumber == 0)
		{
			nextTrackPath.Clear();
			
			waypoints = IRDSWPManager.mainWaypoints;
			waypointsRight = IRDSWPManager.trackLimitRightPoints;
			waypointsLeft = IRDSWPManager.trackLimitLeftPoints;
			SegmentDistanceFromStart = IRDSWPManager.segmentDistanceFromStart;
			managerCurrentWaypointLeft = IRDSWPManager.currentWaypointLeftStatic;
			managerCurrentWaypointRight = IRDSWPManager.currentWaypointRightStatic;
			radius = IRDSWPManager.trackRadius;
			radiusHill = IRDSWPManager.hillRadius;
			bankedAngle = IRDSWPManager.bankedAngles;
			
			// -1 resolves through the branch being left, so currentTrack must still hold that
			// branch's number here; it is overwritten only further down.
			if(wpNumber == -1)
			{
				wpNumber = iRDSManager.mainManager[currentTrack-1].mainTrackEndWaypoint;
			}
			CurrentWaypoint = NextWaypoint = PreviousNextWaypoint = PreviousWaypoint = currentWaypointsForSpeed = NextRightIndex = CurrentRightIndex = NextLeftIndex = CurrentLeftIndex = LapWaypoint = wpNumber;

			
			// Starts the speed window 15 waypoints back, wrapping to the end of the list. On a
			// 200-waypoint track, wpNumber 10 gives 185, and wpNumber 15 also gives 185 because 0
			// fails the > 0 test.
			if(CurrentWaypoint - 15 > 0)
			{
				lastWaypointsForSpeed = CurrentWaypoint - 15;
			}else
			{
				lastWaypointsForSpeed = waypoints.Count - 15;
			}
			
			currentTrack = trackToNumber;
			
			
			// Picks the first checkpoint at or after wpNumber; if none qualifies,
			// currentCheckPoint keeps its old value.
			for(int i=0; i<iRDSManager.WaypointManager.checkPoints.Count; i++) 
			{
				if(iRDSManager.WaypointManager.checkPoints[i].myCheckPointWaypoint >= wpNumber)
				{
					controllerAI.currentCheckPoint = i;
					break;
				}
			}
			
			return true;
		}else
		{
			if(iRDSManager.mainManager[trackToNumber-1].isOpen == true || returningFromSubtrack == true)
			{
				waypoints = iRDSManager.mainManager[trackToNumber-1].waypointsSerialized;
				waypointsRight = iRDSManager.mainManager[trackToNumber-1].waypointsRightSerialized;
				waypointsLeft = iRDSManager.mainManager[trackToNumber-1].waypointsLeftSerialized;
				SegmentDistanceFromStart = iRDSManager.mainManager[trackToNumber-1].SegmentDistanceFromStart1;
				managerCurrentWaypointLeft = iRDSManager.mainManager[trackToNumber-1].currentWaypointLeft1;
				managerCurrentWaypointRight = iRDSManager.mainManager[trackToNumber-1].currentWaypointRight1;
				radius = iRDSManager.mainManager[trackToNumber-1].radius1;
				radiusHill = iRDSManager.mainManager[trackToNumber-1].radiusHill1;
				bankedAngle = iRDSManager.mainManager[trackToNumber-1].bankedAngle1;
				
				if(returningFromSubtrack)
				{
					if(wpNumber == -1)
					{
						wpNumber = iRDSManager.mainManager[currentTrack-1].mainTrackEndWaypoint;
					}
					
					// Here lastWaypointsForSpeed equals the new index, so the speed window starts
					// empty instead of 15 waypoints back.
					CurrentWaypoint = NextWaypoint = PreviousNextWaypoint = lastWaypointsForSpeed = PreviousWaypoint = currentWaypointsForSpeed = NextRightIndex = CurrentRightIndex = NextLeftIndex = CurrentLeftIndex = LapWaypoint = wpNumber;
					
					for(int i=0; i<iRDSManager.mainManager[trackToNumber-1].checkPoints.Count; i++) 
					{
						if(iRDSManager.mainManager[trackToNumber-1].checkPoints[i].myCheckPointWaypoint >= wpNumber)
						{
							controllerAI.currentCheckPoint = i;
							break;
						}
					}
				}else
				{
					// Entering a branch consumes it from the plan and starts at its first waypoint
					// (when -1 is given) and its first checkpoint.
					nextTrackPath.Remove(trackToNumber);
					
					if(wpNumber == -1)
					{
						wpNumber = 0;
					}
					CurrentWaypoint = NextWaypoint = PreviousNextWaypoint = lastWaypointsForSpeed = PreviousWaypoint = currentWaypointsForSpeed = NextRightIndex = CurrentRightIndex = NextLeftIndex = CurrentLeftIndex = LapWaypoint = wpNumber;
					
					controllerAI.currentCheckPoint = 0;
				}
				
				// Seeds the speed value at the new current waypoint at once, because the window
				// was just emptied.
				controllerAI.BB[CurrentWaypoint] = controllerAI.GetMaxSpeed(CurrentWaypoint, radius[CurrentWaypoint], ref waypoints, ref bankedAngle);
				
				currentTrack = trackToNumber;
				
				return true;
			}else
			{
				nextTrackPath.Clear();
				return false;
			}
		}
	}
	
	
	/// <summary>
	/// Runs one physics step of index tracking. The pit route is taken only while GetDrivetrain()
	/// and GetGoPits() are true, CurrentWaypoint equals IRDSWPManager.segmentTotalStatic and the
	/// car is on the main track. Otherwise the main route refreshes the local positions, the speed
	/// window, the next, current and lap indices, and the debug lines.
	/// </summary>
	void NavigateToWaypoints()
	{
		// Expands a newly chosen nextTrack before the branch-entry test further down reads
		// nextTrackPath.
		AddNextTrackToPath();
		
		if(controlInput.GetDrivetrain() && controlInput.GetGoPits() && CurrentWaypoint == IRDSWPManager.segmentTotalStatic && currentTrack == 0)
		{
			
			CurrentWaypointLocalPos = IRDSWPManager.pitWaypoints[PitWaypoint].InverseTransformPoint(thisTransform.position );

			
			if(IRDSWPManager.segmentTotalStatic > IRDSWPManager.maxSpeedLimitStatic) 
			{
				// Until NextWaypoint has moved onto the pit list, it still indexes the main
				// waypoints.
				if(!onPits)
				{
					NextLocalPos = iRDSManager.WaypointManager.waypointsSerialized[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position);
				}else
				{
					NextLocalPos = IRDSWPManager.pitWaypoints[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position);
				}
			}else
			{	
				if(!onPits)
				{
					NextLocalPos = iRDSManager.WaypointManager.waypointsSerialized[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position);
				}else
				{
					NextLocalPos = IRDSWPManager.pitWaypoints[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position);
				}
			}
			
		
			// Near the car's own pit slot, when not driving through, the advance threshold shrinks
			// to a third of lookAheadDistance, clamped to between -3·BY and -BY/2. For example,
			// lookAheadDistance 12 with BY 2 gives -4, while lookAheadDistance 30 gives -10, which
			// is clamped to -6.
			float lookAheadMod = -controllerAI.lookAheadDistance;
			if(controllerAI.driveThroughPits == false && PitWaypoint + IRDSWPManager.trackSegmentCountStatic >= controllerAI.GetMyPit() && PitWaypoint <= controllerAI.GetMyPit() + IRDSWPManager.trackSegmentCountStatic)
			{
				lookAheadMod = -controllerAI.lookAheadDistance / 3;
				lookAheadMod = Mathf.Clamp(lookAheadMod, -controllerAI.BY * 3, -controllerAI.BY / 2);
			}
			
			// PitWaypoint advances once the car is less than |lookAheadMod| behind it along that
			// waypoint's forward axis.
			if(CurrentWaypointLocalPos.z > lookAheadMod)
			{
				PitWaypoint++;
				// Passing the last pit waypoint rejoins the main track with CurrentWaypoint at
				// IRDSWPManager.maxSpeedLimitStatic, and NextWaypoint is mapped from pit numbering
				// to main numbering.
				if(PitWaypoint >= IRDSWPManager.pitWaypoints.Count)
				{
					controllerAI.alreadyPit = false;
					
					CurrentWaypoint = IRDSWPManager.maxSpeedLimitStatic;
					PreviousWaypoint = LapWaypoint = IRDSWPManager.maxSpeedLimitStatic;
					
					int nextWaypointMod = 0;
					int previousNextWaypointMod = 0;
					
					// When the rejoin index is below the entry index, the pit lane spans the wrap
					// of the main list. Pit positions are then split in proportion to the main
					// waypoints before and after that wrap.
					if(IRDSWPManager.maxSpeedLimitStatic < IRDSWPManager.segmentTotalStatic)
					{
						
						int wpNumberDistanceFromPitsToEnd = (iRDSManager.WaypointManager.waypointsSerialized.Count-1) - IRDSWPManager.segmentTotalStatic;
						int wpNumberDistanceFromStartToPits = IRDSWPManager.maxSpeedLimitStatic;
						float percentFromPitsToStart = (float)wpNumberDistanceFromPitsToEnd / (wpNumberDistanceFromPitsToEnd + wpNumberDistanceFromStartToPits);
						
						// Example: 200 main waypoints, entry 180, rejoin 20, minSpeedLimitStatic
						// 40. The distances are 19 and 20, the fraction is 19/39 ≈ 0.487 and the
						// split index is round(19.49) = 19; NextWaypoint 10 maps to Lerp(180, 199,
						// 10/19.49) ≈ 190.
						int pitsPositionPercentFromPitsToStart = Mathf.RoundToInt(IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart);
						
						if(NextWaypoint < pitsPositionPercentFromPitsToStart)
						{
							nextWaypointMod = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, (iRDSManager.WaypointManager.waypointsSerialized.Count-1), (float)NextWaypoint / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
							previousNextWaypointMod = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, (iRDSManager.WaypointManager.waypointsSerialized.Count-1), (float)Mathf.Clamp(PreviousNextWaypoint, 0, IRDSWPManager.minSpeedLimitStatic-1) / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
						}else
						{
							// Past the split, with the same numbers and NextWaypoint 30: spot is
							// 11, the fraction becomes 20/39, and Lerp(0, 20, 11/20.51) rounds to
							// 11.
							int spot = NextWaypoint - pitsPositionPercentFromPitsToStart;
							int previousSpot = PreviousNextWaypoint - pitsPositionPercentFromPitsToStart;
							
							percentFromPitsToStart = (float)wpNumberDistanceFromStartToPits / (wpNumberDistanceFromPitsToEnd + wpNumberDistanceFromStartToPits);
							nextWaypointMod = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.maxSpeedLimitStatic, spot / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
							previousNextWaypointMod = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.maxSpeedLimitStatic, Mathf.Clamp(previousSpot, 0, IRDSWPManager.minSpeedLimitStatic-1) / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
							
						}
						
					}else
					{
						// Without a wrap the index is lerped from entry to rejoin by PitWaypoint.
						// Mathf.Lerp clamps t to [0, 1], so a PitWaypoint at or beyond
						// minSpeedLimitStatic gives the rejoin index.
						nextWaypointMod = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, IRDSWPManager.maxSpeedLimitStatic, (float)PitWaypoint / IRDSWPManager.minSpeedLimitStatic));
						previousNextWaypointMod = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, IRDSWPManager.maxSpeedLimitStatic, (float)Mathf.Clamp(PitWaypoint, 0, IRDSWPManager.minSpeedLimitStatic-1) / IRDSWPManager.minSpeedLimitStatic));
					}
					
					PitWaypoint = 0;
					
					NextWaypoint = nextWaypointMod;
					PreviousNextWaypoint = previousNextWaypointMod;
					// The limit indices index different lists, so they must be looked up again
					// after NextWaypoint and CurrentWaypoint change.
					NextLeftIndex = managerCurrentWaypointLeft[NextWaypoint];
					NextRightIndex = managerCurrentWaypointRight[NextWaypoint];
					CurrentLeftIndex = managerCurrentWaypointLeft[CurrentWaypoint];
					CurrentRightIndex = managerCurrentWaypointRight[CurrentWaypoint];
					
					NextLocalPos = IRDSWPManager.mainWaypoints[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position);
					
					NextRightLocalPos = waypointsRight[NextRightIndex].InverseTransformPoint(controllerAI.GetCenter().position);
					NextLeftLocalPos = waypointsLeft[NextLeftIndex].InverseTransformPoint(controllerAI.GetCenter().position);
					
					// Clearing the pit request means the next step follows the main route again.
					controlInput.SetGoPits(false);
					onPits = false;
					
					
					// A wrapping pit lane crosses the end of the main list, so the lap is counted
					// here unless the split-index check inside the pit lane already counted it.
					if(!countedLapOnPits && IRDSWPManager.maxSpeedLimitStatic < IRDSWPManager.segmentTotalStatic)
					{
						controllerAI.getEllapsedTime();
						controllerAI.TimerStart();

						if(controllerAI.GetEndRace() == false)
						{
							//Keep track of car totalTime, for when ending race.
							controllerAI.SetTotalTime(controllerAI.GetTotalTime() + controllerAI.GetEllapsedTime());

							//Keep track of the fastestLap time, for when ending race.
							if(controllerAI.GetEllapsedTime() < controllerAI.fastestLapTime || controllerAI.fastestLapTime == 0)
							{
								controllerAI.fastestLapTime = controllerAI.GetEllapsedTime();
							}


							if(IRDSWPManager.maxSpeedLimitStatic < IRDSWPManager.segmentTotalStatic)
							{
								controllerAI.SetLap(controllerAI.GetLap() + 1);

								if (controllerAI.onLapCompleted != null)
								{
									controllerAI.onLapCompleted.Invoke ();
								}
							}
						}
					}
					// Cleared so the next pit visit starts uncounted.
					countedLapOnPits = false;
					
					
					controllerAI.ResetOvertakeOffsets();
				}
				
				// Re-measured against the updated PitWaypoint so the next step compares against
				// it.
				CurrentWaypointLocalPos = IRDSWPManager.pitWaypoints[PitWaypoint].InverseTransformPoint(thisTransform.position );
				
			}
			
			// NextWaypoint advances once the car centre has passed it. On reaching the entry index
			// it moves to pit index 0 and returns, skipping the rest of this step.
			if(controlInput.GetGoPits() && NextLocalPos.z > 0)
			{
				PreviousNextWaypoint = NextWaypoint;
				NextWaypoint++;
				
				if(!onPits && NextWaypoint >= IRDSWPManager.segmentTotalStatic)
				{
					NextWaypoint = 0;
					PreviousNextWaypoint = 0;
					onPits = true;
					
					NextLocalPos = IRDSWPManager.pitWaypoints[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position);
					
					return;
				}else if(onPits)
				{
					if(NextWaypoint >= IRDSWPManager.pitWaypoints.Count)
					{
						NextWaypoint = IRDSWPManager.maxSpeedLimitStatic;
					}
					
					if(PreviousNextWaypoint  >= IRDSWPManager.pitWaypoints.Count)
					{
						PreviousNextWaypoint = IRDSWPManager.maxSpeedLimitStatic;
					}
					
					int wpNumberDistanceFromPitsToEnd = (waypoints.Count-1) - IRDSWPManager.segmentTotalStatic;
					int wpNumberDistanceFromStartToPits = IRDSWPManager.maxSpeedLimitStatic;
					float percentFromPitsToStart = (float)wpNumberDistanceFromPitsToEnd / (wpNumberDistanceFromPitsToEnd + wpNumberDistanceFromStartToPits);
					
					int pitsPositionPercentFromPitsToStart = Mathf.RoundToInt(IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart);
					
					// Counts the lap when NextWaypoint reaches the same split index the exit
					// mapping uses, and sets countedLapOnPits so the exit does not count it again.
					if(NextWaypoint == pitsPositionPercentFromPitsToStart && IRDSWPManager.maxSpeedLimitStatic < IRDSWPManager.segmentTotalStatic)
					{
						controllerAI.getEllapsedTime();
						controllerAI.TimerStart();

						if(controllerAI.GetEndRace() == false)
						{
							//Keep track of car totalTime, for when ending race.
							controllerAI.SetTotalTime(controllerAI.GetTotalTime() + controllerAI.GetEllapsedTime());

							//Keep track of the fastestLap time, for when ending race.
							if(controllerAI.GetEllapsedTime() < controllerAI.fastestLapTime || controllerAI.fastestLapTime == 0)
							{
								controllerAI.fastestLapTime = controllerAI.GetEllapsedTime();
							}


							if(IRDSWPManager.maxSpeedLimitStatic < IRDSWPManager.segmentTotalStatic)
							{
								controllerAI.SetLap(controllerAI.GetLap() + 1);
								countedLapOnPits = true;

								if (controllerAI.onLapCompleted != null)
								{
									controllerAI.onLapCompleted.Invoke ();
								}
							}
						}
					}
					
					NextLocalPos = IRDSWPManager.pitWaypoints[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position);
					return;
				}
			}
			
		}else
		{
			// Main route: every local position is refreshed against the current indices before any
			// index moves.
			CurrentWaypointLocalPos = waypoints[CurrentWaypoint].InverseTransformPoint(thisTransform.position );
			AiRightLocalPos = waypointsRight[CurrentRightIndex].InverseTransformPoint(controllerAI.az.position );
			AiLeftLocalPos = waypointsLeft[CurrentLeftIndex].InverseTransformPoint(controllerAI.az.position );
			
			NextRightLocalPos = waypointsRight[NextRightIndex].InverseTransformPoint(controllerAI.GetCenter().position );
			NextLeftLocalPos = waypointsLeft[NextLeftIndex].InverseTransformPoint(controllerAI.GetCenter().position );
			
			NextLocalPos = waypoints[NextWaypoint].InverseTransformPoint(thisTransform.position );
			
			LapLocalPos = waypoints[LapWaypoint].InverseTransformPoint(
				controllerAI.GetCenter().position );
			
	
			// Recomputes BB over the speed window. A window whose start is past its end covers
			// lastWaypointsForSpeed to Count-1 and then 0 to currentWaypointsForSpeed-1.
			if(lastWaypointsForSpeed != currentWaypointsForSpeed)
			{
				// currentWaypointsForSpeed is incremented further down without wrapping, so
				// reaching Count is routine; both ends then restart at 0.
				if(currentWaypointsForSpeed >= waypoints.Count)
				{
					currentWaypointsForSpeed = 0;
				}
				
				if(lastWaypointsForSpeed >= waypoints.Count)
				{
					lastWaypointsForSpeed = 0;
				}
				
				if(lastWaypointsForSpeed > currentWaypointsForSpeed)
				{
					for(int i = lastWaypointsForSpeed; i < waypoints.Count; i ++)
					{
						// Under a yellow flag, only waypoints strictly inside the restricted range
						// get spdLimit, and the others keep their values. The range wraps when
						// firstWaypointSpdRest > lastWaypointSpdRest: with first 190 and last 10,
						// indices 195 and 5 qualify but 100 does not.
						if(controllerAI.yellowFlag == false)
						{
							controllerAI.BB[i] = controllerAI.GetMaxSpeed(i, radius[i], ref waypoints, ref bankedAngle);
						}else
						{
							if((i > controllerAI.firstWaypointSpdRest && i < controllerAI.lastWaypointSpdRest) || ((i > controllerAI.firstWaypointSpdRest || i < controllerAI.lastWaypointSpdRest) && (controllerAI.firstWaypointSpdRest > controllerAI.lastWaypointSpdRest)))
							{
								controllerAI.BB[i] = controllerAI.spdLimit;
							}
						}
						
					}
					
					for(int i = 0; i < currentWaypointsForSpeed; i ++)
					{
						if(controllerAI.yellowFlag == false)
						{
							controllerAI.BB[i] = controllerAI.GetMaxSpeed(i, radius[i], ref waypoints, ref bankedAngle);
						}else
						{
							if((i > controllerAI.firstWaypointSpdRest && i < controllerAI.lastWaypointSpdRest) || ((i > controllerAI.firstWaypointSpdRest || i < controllerAI.lastWaypointSpdRest) && (controllerAI.firstWaypointSpdRest > controllerAI.lastWaypointSpdRest)))
							{
								controllerAI.BB[i] = controllerAI.spdLimit;
							}
						}
						
					}
				}else
				{
					for(int i = lastWaypointsForSpeed; i < currentWaypointsForSpeed; i ++)
					{
						if(controllerAI.yellowFlag == false)
						{
							controllerAI.BB[i] = controllerAI.GetMaxSpeed(i, radius[i], ref waypoints, ref bankedAngle);
						}else
						{
							if((i > controllerAI.firstWaypointSpdRest && i < controllerAI.lastWaypointSpdRest) || ((i > controllerAI.firstWaypointSpdRest || i < controllerAI.lastWaypointSpdRest) && (controllerAI.firstWaypointSpdRest > controllerAI.lastWaypointSpdRest)))
							{
								controllerAI.BB[i] = controllerAI.spdLimit;
							}
						}
					}
				}
			}
			
			// How far the window end is ahead of NextWaypoint, with wrap. With Count 200, Next 195
			// and window end 10 this gives 10 + 5 = 15; with Next 50 and end 60 it gives 10.
			int difference = (NextWaypoint > currentWaypointsForSpeed) ? (currentWaypointsForSpeed + (waypoints.Count - NextWaypoint)) : ((waypoints.Count - NextWaypoint) - (waypoints.Count - currentWaypointsForSpeed));
			
			// Moving the start up to the old end means the next step refreshes only the newly
			// added index; for example, an end of 50 here leads to index 50 alone being recomputed
			// next step.
			lastWaypointsForSpeed = currentWaypointsForSpeed;
			// The window grows by at most one waypoint per step and stops once it is a fifth of
			// the list ahead, which is 40 on a 200-waypoint track.
			if(difference < waypoints.Count/5 )
			{
				currentWaypointsForSpeed ++;
			}
			
			RelativeWaypointPositionPrevious = waypoints[PreviousNextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position );
			
			
			// NextLocalPos.z > 0 means the car has passed the next waypoint, so the next and
			// previous-next indices advance with wrap and their limit positions are re-measured.
			if(NextLocalPos.z > 0)
			{
				PreviousNextWaypoint = NextWaypoint;
				NextWaypoint ++;
				
				if(NextWaypoint >= waypoints.Count)
				{
					NextWaypoint = 0;
				}
				
				if(PreviousNextWaypoint >= waypoints.Count)
				{
					PreviousNextWaypoint = 0;
				}
				
				NextLocalPos = waypoints[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position );
				NextLeftIndex = managerCurrentWaypointLeft[NextWaypoint];
				NextRightIndex = managerCurrentWaypointRight[NextWaypoint];
				
				NextRightLocalPos = waypointsRight[NextRightIndex].InverseTransformPoint(controllerAI.GetCenter().position );
				NextLeftLocalPos = waypointsLeft[NextLeftIndex].InverseTransformPoint(controllerAI.GetCenter().position );
				RelativeWaypointPositionPrevious = waypoints[PreviousNextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position );
			}else if(RelativeWaypointPositionPrevious.z < 0)
			{
				if(currentTrack == 0 || NextWaypoint > 0)
				{
					
					NextWaypoint --;
					PreviousNextWaypoint = NextWaypoint;
					if(NextWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines)
					{
						NextWaypoint = waypoints.Count-1;
					}else if(NextWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines == false)
					{
						NextWaypoint = 0;
					}
					if(PreviousNextWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines)
					{
						PreviousNextWaypoint = waypoints.Count-1;
					}else if(PreviousNextWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines == false)
					{
						PreviousNextWaypoint = 0;
					}
					
					NextLocalPos = waypoints[NextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position );
					NextLeftIndex = managerCurrentWaypointLeft[NextWaypoint];
					NextRightIndex = managerCurrentWaypointRight[NextWaypoint];
					
					
					NextRightLocalPos = waypointsRight[NextRightIndex].InverseTransformPoint(controllerAI.GetCenter().position );
					NextLeftLocalPos = waypointsLeft[NextLeftIndex].InverseTransformPoint(controllerAI.GetCenter().position );
					
					RelativeWaypointPositionPrevious = waypoints[PreviousNextWaypoint].InverseTransformPoint(controllerAI.GetCenter().position );
				}
			}
			
			
			// LapWaypoint advances only when passed within lapCounterWidth sideways; with width
			// 50, a pass 60 units to the side is ignored. Wrapping past the last index completes a
			// lap.
			if(LapLocalPos.z > 0)
			{
				if(Mathf.Abs(LapLocalPos.x) < lapCounterWidth || lapCounterWidth == 0)
				{
					LapWaypoint ++;
					
					if(LapWaypoint > waypoints.Count-1)
					{
						LapWaypoint = 0;
						
						
						controllerAI.getEllapsedTime();
						controllerAI.TimerStart();
						
						if(controllerAI.GetEndRace() == false)
						{
							//Keep track of car totalTime, for when ending race.
							controllerAI.SetLap(controllerAI.GetLap() + 1);
							controllerAI.SetTotalTime(controllerAI.GetTotalTime() + controllerAI.GetEllapsedTime());

							//Keep track of the fastestLap time, for when ending race.
							if(controllerAI.GetEllapsedTime() < controllerAI.fastestLapTime || controllerAI.fastestLapTime == 0)
							{
								controllerAI.fastestLapTime = controllerAI.GetEllapsedTime();
							}
							if (controllerAI.onLapCompleted != null)
							{
								controllerAI.onLapCompleted.Invoke ();
							}
						}
 				
					}
				}
			}
			
			// Hysteresis: CurrentWaypoint advances once the car is less than lookAheadDistance
			// behind it but steps back only beyond twice that. With a distance of 10, anything
			// from 10 to 20 behind leaves it unchanged.
			if(CurrentWaypointLocalPos.z > -controllerAI.lookAheadDistance)
			{
				
				if(controllerAI.yellowFlag == true)
				{
					if((CurrentWaypoint > controllerAI.firstWaypointSpdRest && CurrentWaypoint < controllerAI.lastWaypointSpdRest) || ((CurrentWaypoint > controllerAI.firstWaypointSpdRest || CurrentWaypoint < controllerAI.lastWaypointSpdRest) && (controllerAI.firstWaypointSpdRest > controllerAI.lastWaypointSpdRest)))
					{
						controllerAI.BB[CurrentWaypoint] = controllerAI.spdLimit;
						controllerAI.BB[NextWaypoint] = controllerAI.spdLimit;
					}
				}
				
				PreviousWaypoint = CurrentWaypoint;
				CurrentWaypoint ++;
				
				// At the end of a branch the car returns to the track that branch ends on, at the
				// branch's end waypoint; on the main track the index wraps to 0.
				if(CurrentWaypoint >= waypoints.Count)
				{
					if(currentTrack > 0)
					{
						SwitchTrack(iRDSManager.mainManager[currentTrack-1].myMainTrackEnd, true, -1);
					}else
					{
						CurrentWaypoint = 0;
					}
				}
				
				if(PreviousWaypoint >= waypoints.Count)
				{
					PreviousWaypoint = 0;
				}
				
				// Enters the planned branch when CurrentWaypoint reaches that branch's starting
				// waypoint. On success, nextTrack becomes the track the new branch ends on, and
				// AddNextTrackToPath expands it in the next step.
				if(nextTrackPath.Count > 0 && nextTrackPath[nextTrackPath.Count-1] > 0 && CurrentWaypoint == iRDSManager.mainManager[nextTrackPath[nextTrackPath.Count-1]-1].mainTrackInitialWaypoint)
				{
					if(SwitchTrack(nextTrackPath[nextTrackPath.Count-1], false, -1))
					{
						nextTrack = iRDSManager.mainManager[currentTrack-1].myMainTrackEnd;
					}
				}
				
				// Looked up after any SwitchTrack above, so the limit indices always refer to the
				// active track's lists.
				CurrentLeftIndex = managerCurrentWaypointLeft[CurrentWaypoint];
				CurrentRightIndex = managerCurrentWaypointRight[CurrentWaypoint];
				
				AiRightLocalPos = waypointsRight[CurrentRightIndex].InverseTransformPoint(controllerAI.az.position );
				AiLeftLocalPos = waypointsLeft[CurrentLeftIndex].InverseTransformPoint(controllerAI.az.position );
				
				CurrentWaypointLocalPos = waypoints[CurrentWaypoint].InverseTransformPoint(thisTransform.position );
				CurrentRightLocalPos = waypointsRight[CurrentRightIndex].InverseTransformPoint(thisTransform.position );
				CurrentLeftLocalPos = waypointsLeft[CurrentLeftIndex].InverseTransformPoint(thisTransform.position );
				
				// Uses the absolute value, so a left limit waypoint 6 units to either side of the
				// centre waypoint gives clampOffsetL 6.
				clampOffsetL = Mathf.Abs(waypointsLeft[CurrentLeftIndex].InverseTransformPoint(waypoints[CurrentWaypoint].position).x);
				clampOffsetR = Mathf.Abs(waypointsRight[CurrentRightIndex].InverseTransformPoint(waypoints[CurrentWaypoint].position).x);
			}else if(CurrentWaypointLocalPos.z < -controllerAI.lookAheadDistance*2)
			{
				if(currentTrack == 0 || CurrentWaypoint > 0)
				{
					PreviousWaypoint = CurrentWaypoint;
					
					CurrentWaypoint --;
					if(CurrentWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines)
					{
						CurrentWaypoint = waypoints.Count-1;
					}else if(CurrentWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines == false)
					{
						CurrentWaypoint = 0;
					}
					
					if(PreviousWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines)
					{
						PreviousWaypoint = waypoints.Count-1;
					}else if(PreviousWaypoint < 0 && iRDSManager.WaypointManager.drawSegmentLines == false)
					{
						PreviousWaypoint = 0;
					}
					
					CurrentLeftIndex = managerCurrentWaypointLeft[CurrentWaypoint];
					CurrentRightIndex = managerCurrentWaypointRight[CurrentWaypoint];
					
					AiRightLocalPos = waypointsRight[CurrentRightIndex].InverseTransformPoint(controllerAI.az.position );
					AiLeftLocalPos = waypointsLeft[CurrentLeftIndex].InverseTransformPoint(controllerAI.az.position );
					
					CurrentWaypointLocalPos = waypoints[CurrentWaypoint].InverseTransformPoint(thisTransform.position );
					CurrentRightLocalPos = waypointsRight[CurrentRightIndex].InverseTransformPoint(thisTransform.position );
					CurrentLeftLocalPos = waypointsLeft[CurrentLeftIndex].InverseTransformPoint(thisTransform.position );
					
					clampOffsetL = Mathf.Abs(waypointsLeft[CurrentLeftIndex].InverseTransformPoint(waypoints[CurrentWaypoint].position).x);
					clampOffsetR = Mathf.Abs(waypointsRight[CurrentRightIndex].InverseTransformPoint(waypoints[CurrentWaypoint].position).x);
				}
			}
			
			
			if(DrawDebugLines)
			{
				Debug.DrawLine(thisTransform.position, waypointsRight[NextRightIndex].position, Color.yellow);
				Debug.DrawLine(thisTransform.position, waypointsLeft[NextLeftIndex].position, Color.yellow);
				Debug.DrawLine(controllerAI.az.position, waypointsRight[CurrentRightIndex].position, Color.white);
				Debug.DrawLine(controllerAI.az.position, waypointsLeft[CurrentLeftIndex].position, Color.red);
			}
			
			// AiLeftLocalPos keeps only non-negative x and AiRightLocalPos only non-positive x;
			// any x on the other side is set to 0.
			AiLeftLocalPos  = AiLeftLocalPos.x < 0 ? new Vector3(0, AiLeftLocalPos.y, AiLeftLocalPos.z)  : AiLeftLocalPos;
			AiRightLocalPos = AiRightLocalPos.x > 0 ? new Vector3(0, AiRightLocalPos.y, AiRightLocalPos.z) : AiRightLocalPos;
		}
	}
	
	
	/// <summary>
	/// A dot product below -0.5 between the next waypoint's forward axis and the car's means they
	/// differ by more than 120 degrees; the pit list is used while onPits.
	/// </summary>
	void CheckWrongWay()
	{
		if(Vector3.Dot((onPits ? IRDSWPManager.pitWaypoints : waypoints)[NextWaypoint].forward, thisTransform.forward) < -0.5f)
		{
			controllerAI.wrongWay = true;
		} else
		{
			controllerAI.wrongWay = false;
		}
	}
	
	
	/// <summary>
	/// Walks from nextTrack through each branch's myMainTrackInitial until track 0, appending each
	/// number. The last element is therefore the branch that starts from track 0, and nextTrack
	/// ends at 0 so the walk runs once per assignment.
	/// </summary>
	void AddNextTrackToPath() 
	{
		while(nextTrack > 0)
		{
			nextTrackPath.Add(nextTrack);
			nextTrack = iRDSManager.mainManager[nextTrack-1].myMainTrackInitial;
		}
	}
	
	
	
	/// <summary>
	/// Runs every frame using the indices FixedUpdate last wrote. It maps them to main-track
	/// indices into SegmentDistanceFromStart1, interpolates between the two by the z distances, and
	/// passes the result on to SetPosition.
	/// </summary>
	void Update()
	{
		float current = NextLocalPos.z;
		float delta = current - RelativeWaypointPositionPrevious.z;
		
		// With the previous waypoint 4 units behind the car (z 4) and the next 6 ahead (z -6),
		// delta is -10 and ratio is 0.6. A zero delta gives 0 instead of dividing.
		float ratio = (delta == 0) ? 0 : current / delta;
		
		
		int currentIndex = NextWaypoint;
		int previousIndex = PreviousNextWaypoint;
		float posZ = 0;
		
		// On a branch, its indices map onto main indices between its start and end waypoints by
		// NextWaypoint / numSegments; for example, start 50, end 70, numSegments 40 and
		// NextWaypoint 10 give 55.
		if(currentTrack != 0)
		{
			currentIndex = Mathf.RoundToInt(Mathf.Lerp(iRDSManager.mainManager[currentTrack-1].mainTrackInitialWaypoint, iRDSManager.mainManager[currentTrack-1].mainTrackEndWaypoint, (float)NextWaypoint / iRDSManager.mainManager[currentTrack-1].numSegments));
			previousIndex = Mathf.RoundToInt(Mathf.Lerp(iRDSManager.mainManager[currentTrack-1].mainTrackInitialWaypoint, iRDSManager.mainManager[currentTrack-1].mainTrackEndWaypoint, (float)PreviousNextWaypoint / iRDSManager.mainManager[currentTrack-1].numSegments));
			
			if(NextWaypoint == 0)
			{
				posZ = -NextLocalPos.z;
			}
		}
		
		
		
		
		// if driving in the pits
		if(onPits == true && controlInput.GetDrivetrain() && controlInput.GetGoPits() && CurrentWaypoint == IRDSWPManager.segmentTotalStatic && currentTrack == 0)
		{
			// Uses the same split mapping as the pit exit in NavigateToWaypoints, so progress in
			// the pit lane is read from main-list distances.
			if(IRDSWPManager.maxSpeedLimitStatic < IRDSWPManager.segmentTotalStatic) 
			{
				int wpNumberDistanceFromPitsToEnd = (waypoints.Count-1) - IRDSWPManager.segmentTotalStatic;
				int wpNumberDistanceFromStartToPits = IRDSWPManager.maxSpeedLimitStatic;
				float percentFromPitsToStart = (float)wpNumberDistanceFromPitsToEnd / (wpNumberDistanceFromPitsToEnd + wpNumberDistanceFromStartToPits);
				
				int pitsPositionPercentFromPitsToStart = Mathf.RoundToInt(IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart);
				
				if(NextWaypoint < pitsPositionPercentFromPitsToStart)
				{
					currentIndex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, (iRDSManager.WaypointManager.waypointsSerialized.Count-1), (float)NextWaypoint / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
					previousIndex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, (iRDSManager.WaypointManager.waypointsSerialized.Count-1), (float)Mathf.Clamp(PreviousNextWaypoint, 0, IRDSWPManager.minSpeedLimitStatic-1) / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
					
					if(NextWaypoint == 0)
					{
						posZ = CurrentWaypointLocalPos.z;
					}
				}else
				{
					int spot = NextWaypoint - pitsPositionPercentFromPitsToStart;
					int previousSpot = PreviousNextWaypoint - pitsPositionPercentFromPitsToStart;
					
					percentFromPitsToStart = (float)wpNumberDistanceFromStartToPits / (wpNumberDistanceFromPitsToEnd + wpNumberDistanceFromStartToPits);
					
					currentIndex = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.maxSpeedLimitStatic, spot / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
					previousIndex = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.maxSpeedLimitStatic, Mathf.Clamp(previousSpot, 0, IRDSWPManager.minSpeedLimitStatic-1) / (IRDSWPManager.minSpeedLimitStatic*percentFromPitsToStart)));
					
					if(NextWaypoint == 0)
					{
						posZ = CurrentWaypointLocalPos.z;
					}
				}
				
			}else
			{	
				currentIndex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, IRDSWPManager.maxSpeedLimitStatic, (float)PitWaypoint / IRDSWPManager.minSpeedLimitStatic));
				previousIndex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.segmentTotalStatic, IRDSWPManager.maxSpeedLimitStatic, (float)Mathf.Clamp(PitWaypoint, 0, IRDSWPManager.minSpeedLimitStatic-1) / IRDSWPManager.minSpeedLimitStatic));
				
				if(PitWaypoint == 0)
				{
					posZ = CurrentWaypointLocalPos.z;
				}
			}
			
		}
		
		if(previousIndex < currentIndex)
		{
			// With distances 100 and 110 and ratio 0.6, BA is -110 + 10 × 0.6 = -104. When
			// previousIndex is not below currentIndex, as at a wrap, no interpolation is done.
			controllerAI.BA = -iRDSManager.WaypointManager.SegmentDistanceFromStart1[currentIndex] + ((iRDSManager.WaypointManager.SegmentDistanceFromStart1[currentIndex] - iRDSManager.WaypointManager.SegmentDistanceFromStart1[previousIndex]) * ratio) + posZ;
		}else
		{
			controllerAI.BA = -iRDSManager.WaypointManager.SegmentDistanceFromStart1[currentIndex] + posZ;
		}
		
		if(controllerAI.GetEndRace() == false)
		{
			// Each lap after the first subtracts 1.5 times the last SegmentDistanceFromStart1
			// entry, and half the car depth is also subtracted. For example, lap 3 with a last
			// entry of 1000 gives BA - 3000 - depth/2.
			controllerAI.SetPosition(controllerAI.BA - ((controllerAI.GetLap()-1) * 1.5f) * iRDSManager.WaypointManager.SegmentDistanceFromStart1[iRDSManager.WaypointManager.numsegments-1] - controllerAI.GetCarDepth()/2);
		}
		
		
		// On lap 1 of the main track, while LapWaypoint is still 0, the straight-line distance to
		// that waypoint replaces the value.
		if(LapWaypoint == 0 && currentTrack == 0 && controllerAI.GetLap() == 1 && controllerAI.GetEndRace() == false)
		{
			controllerAI.SetPosition(LapLocalPos.magnitude);
		}
	}
}
