using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Follows one car from targetCars through per-car view mounts, a trackside road camera, or an
/// opening fly-through while InitialView is set.
/// </summary>
public class IRDSCarCamera : MonoBehaviour {
	List<Transform> roadPoints;
	public Transform Target;
	Transform initialTarget;
	public Transform LookTarget;
	public float Height = 1;
	public float HeightDamping = 3;
	public float RotationDamping = 3;
	public float Distance = 4;
	public bool RoadCameraActive;
	public LayerMask CollisionMask = -1;
	Vector3 smoothedVelocity = Vector3.zero;
	Vector3 dampedVelocity = Vector3.zero;
	int targetIndex;
	List<IRDSCarControllInput> targetCars = new List<IRDSCarControllInput>();
	int pointIndex;
	int lastPointIndex;
	Vector3 waypointOffset = new Vector3(0, 0, 0);
	GameObject flyCamera;
	Vector3 slerpStart;
	Vector3 flyVelocity;
	bool targetAssigned;
	public GUIText HintText;
	/// <summary>
	/// Static, so every camera shares it and it keeps its value across scene loads.
	/// </summary>
	public static bool InitialView = true;
	IRDSLevelLoadVariables levelLoader;
	int viewIndex;
	IRDSCameraPosition[,] cameraViews;
	Transform[] depthPoints;
	public float delayStartTime;
	float lastDelayTime;
	public bool freeCamera;
	public bool forceFreeCamera;
	public bool isColliding;
	float blockedTime;
	bool wasInViewMode;
	public int zoomFactorMin = 5;
	public int zoomFactorMax = 25;
	public int zoomingDistance = 100;
	public float initialViewSpeed = 50;
	public bool overrideRotation;
	public bool overrideLookAt;
	public bool overridePosition;
	public bool overrideFieldOfView;
	public bool overrideCollisionCorrection;
	public Vector3 distanceSides = Vector3.zero;
	public float sidesDamping = 3;
	public bool activateDampingSpeed;
	public float dampingSpeedMultiplierMin = .1f;
	public float dampingSpeedMultiplierMax = 1;
	public float dampingMinSpeed = 5;
	public float dampingMaxSpeed = 20;
	public float currentDampingSpeedMultiplier;
	float lastRotation;
	string[] viewNames = new string[] { "Driver", "ExteriorViewFar", "ExteriorViewNear", "FrontBumper", "Hood", "InteriorMiddle", "Roof", "WheelLeft", "WheelRight" };
	public Vector3 externalRotation = Vector3.zero;
	public bool useTargetUpVector;
	Rigidbody targetRigidbody;
	Camera myCamera;
	public static void SetInitialView(bool flag){
		InitialView = flag;
	}
	public static bool GetInitialView(){
		return InitialView;
	}
	/// <summary>
	/// Get current camera target transform
	/// </summary>
	/// <returns>the current target's transform</returns>
	public Transform GetTarget(){
		return Target;
	}
	/// <summary>
	/// A cluster of functions to set different parameters
	/// </summary>
	public void ActivateRoadCamera(){
		RoadCameraActive = true;
	}

	public void DeactivateRoadCamera(){
		RoadCameraActive = false;
	}

	public void AddOpponent(IRDSCarControllInput newOpp){
		// Only cars with a drivetrain are added, once each; views are rebuilt because cameraViews
		// rows follow targetCars order.
		if(newOpp.GetDrivetrain() && !targetCars.Contains(newOpp))
			targetCars.Add(newOpp);
		initializeViews();
	}

	public bool RemoveOpponent(IRDSCarControllInput Opp){
		bool result = targetCars.Remove(Opp);
		initializeViews();
		//if the current target is no longer valid, change it
		if(Target == null)
			changeTarget();
		else
			targetIndex = FindTargetIndex();
		return result;
	}

	public float GetHeight(){
		return Height;
	}
	
	public void SetHeight(float val){
		Height = val;
	}
	
	public float GetHeightDamping(){
		return HeightDamping;
	}
	
	public void SetHeightDamping(float val){
		HeightDamping = val;
	}
	
	public float GetRotationDamping(){
		return RotationDamping;
	}
	
	public void SetRotationDamping(float val){
		RotationDamping = val;
	}
	
	public float GetDistance(){
		return Distance;
	}
	
	public void SetDistance(float val){
		Distance = val;
	}

	void Start () {
		myCamera = GetComponent<Camera>();
		//intance of levelLoader
		if(FindObjectOfType(typeof(IRDSLevelLoadVariables)))
			levelLoader = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		//assign the initial target for the camera
		initialTarget = Target;
		if(levelLoader)
			initialViewSpeed = levelLoader.initialViewSpeed;
		int counter;
		//store the target cars and check where the player's car is in the array
		IRDSCarControllInput[] cars = FindObjectsOfType(typeof(IRDSCarControllInput)) as IRDSCarControllInput[];
		foreach(IRDSCarControllInput c in cars){
			// Takes AI-driven cars with a drivetrain, or AI cars on external physics that may lack
			// one.
			if(c.GetDrivetrain() && c.GetComponent<IRDSCarControllerAI>() != null && !targetCars.Contains(c)){
				targetCars.Add(c);
			}else if(c.GetComponent<IRDSCarControllerAI>() != null && c.GetComponent<IRDSCarControllerAI>().isExternalCarPhysics){
				targetCars.Add(c);
			}
		}
		//if the current target is not defined, detect it based on the data stored
		if(!initialTarget){
			counter = 0;
			foreach(IRDSCarControllInput c in targetCars){			
				//if a target is the player's, use it as a pointer and save its place in the array
				if(c.GetComponent<IRDSCarControllInput>().carPilot){
					initialTarget=c.transform;
					targetIndex=counter;
				}
				counter++;
			}
			//but if no target is the player (or no player exists) use the first one as pointer
			if(!initialTarget)
				if(targetCars.Count>0)
					initialTarget = targetCars[0].transform;
		}
		if(targetCars.Count>0){
			counter = 0;
			//store the depth point of each car
			depthPoints = new Transform[targetCars.Count];
			foreach (IRDSCarControllInput car in targetCars){
				if(car.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>())
					depthPoints[counter] =  car.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>().transform;
				counter++;
			}
		}
		initializeViews();
		getRoadPoints();
		if(InitialView){
			// The fly camera is a gravity-free Rigidbody. Target points at it so LateUpdate
			// follows it, and targetRigidbody must be set or LateUpdate returns early.
			flyCamera = new GameObject();
			flyCamera.AddComponent<Rigidbody>();
			flyCamera.GetComponent<Rigidbody>().useGravity = false;
			if(IRDSWPManager.mainWaypoints!=null){
				flyCamera.transform.position = IRDSWPManager.mainWaypoints[0].position;
				Target = flyCamera.transform;
				slerpStart = Vector3.zero;
				flyVelocity = Vector3.Slerp(slerpStart, Target.InverseTransformPoint(IRDSWPManager.mainWaypoints[pointIndex].position), Time.deltaTime) * 50f;
				targetRigidbody = Target.root.GetComponent<Rigidbody>();
			}
		}
		//disable text telling that a click on the camera will attach it to a car
		if (HintText != null)
			HintText.enabled = false;
		// Start of the free-camera timeout checked in FixedUpdate.
		if(!InitialView)
			lastDelayTime = Time.time;
	}
	void FixedUpdate(){
		if(IRDSStatistics.CurrentCar != null && activateDampingSpeed){
			// Mathf.Lerp clamps t, so speeds at or below dampingMinSpeed give the minimum and
			// speeds at or above dampingMaxSpeed the maximum. With the defaults, 12.5 gives t 0.5
			// and a multiplier of 0.55. The two speeds must differ.
			currentDampingSpeedMultiplier = Mathf.Lerp(dampingSpeedMultiplierMin, dampingSpeedMultiplierMax, (IRDSStatistics.CurrentCar.GetCarInputs().body.velocity.magnitude - dampingMinSpeed) / (dampingMaxSpeed - dampingMinSpeed));
		}else{
			currentDampingSpeedMultiplier = 1;
		}
		//if initial view is active, let camera fly away
		if(InitialView)
			initialRaceView();
		//otherwise if not changed by the player, look for a target
		else if(!targetAssigned && !freeCamera){
			//if car(s) exist
			if(targetCars.Count > 0){
				// Runs once, when a car is first attached; targetAssigned stops later passes.
				IRDSStatistics.countdownStartTime = Time.time;
				if(!initialTarget)
					initialTarget = targetCars[0].transform;
				Target = initialTarget;
				targetRigidbody = Target.root.GetComponent<Rigidbody>();
				IRDSStatistics.CurrentCar = Target.GetComponent<IRDSCarControllerAI>();
				targetAssigned = true;	
				if(levelLoader)
					changeView(levelLoader.preferredCameraView);
			}else //otherwise set a null reference to target
				Target = null;
		}

		// The free camera ends delayStartTime seconds after lastDelayTime unless forceFreeCamera
		// holds it.
		if(freeCamera && Time.time - lastDelayTime>delayStartTime && !forceFreeCamera){
			freeCamera = false;
		}
	}
	void LateUpdate () {
		//if the free camera is not active
		if(!freeCamera || InitialView){
			//if there is a target available
			if(Target != null){
				// A target without a Rigidbody on its root leaves the camera where it is.
				if(targetRigidbody == null)
					return;
				dampedVelocity = Vector3.Lerp(smoothedVelocity, targetRigidbody.velocity, RotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
				// Horizontal only, so vertical bounces do not feed the smoothed velocity.
				dampedVelocity.y = 0;
				smoothedVelocity = dampedVelocity;
				//proceed if the game is not paused
				if(Time.timeScale !=0){
					//if the road view is active, change mode
					if(RoadCameraActive){
						//if just entered road view, change the camera mounting position
						if(wasInViewMode){
							//the target must be reverted to the player car before entering road view
							if(Target == cameraViews[targetIndex,viewIndex].transform){
								// A view mount sits inside the car's hierarchy; road view must
								// look at the car itself.
								Target = IRDSStatistics.CurrentCar.transform;
								targetRigidbody = Target.root.GetComponent<Rigidbody>();
							}
							wasInViewMode = false;
						}
						// Zoom by distance: 50 units with zoomingDistance 100 gives 0.5 and a
						// field of view of 15. At 100 or more it is zoomFactorMin.
						float dist = 1 - Mathf.Clamp01(Target.transform.InverseTransformPoint(myCamera.transform.position).magnitude/zoomingDistance);
						myCamera.fieldOfView = Mathf.Lerp(zoomFactorMin,zoomFactorMax,dist);
						NavigateToRoadpoints();
						if(useTargetUpVector)
							transform.LookAt(Target, Target.up);
						else
							transform.LookAt(Target);
					}else{
						// Entering view mode moves Target from the car to the selected mount.
						if(!wasInViewMode && !InitialView && cameraViews.Length > 0){
							//if just entered view, change the camera view to allow rears to be changed
							if(Target != cameraViews[targetIndex,viewIndex].transform){
								Target = cameraViews[targetIndex,viewIndex].transform;
								targetRigidbody = Target.root.GetComponent<Rigidbody>();
							}
							wasInViewMode = true;
						}
						bool useDistanceSides = distanceSides.sqrMagnitude!=0;
						// With zero Distance and no side offset, the camera snaps to the mount
						// below instead of following on a spring.
						if(Distance != 0 || useDistanceSides){
							//change the field of view if allowed to do so
							if(!overrideFieldOfView){
								if(!InitialView && cameraViews.Length > 0){
									// Speed 35 with multiplier 1 gives 0.5, halfway between min
									// and max field of view; each frame closes 5% of the remaining
									// gap.
									float speedFactor = Mathf.Clamp01(targetRigidbody.velocity.magnitude * cameraViews[targetIndex,viewIndex].fieldOfViewChangeSpeedMultiplier/70);
									myCamera.fieldOfView += (Mathf.Lerp(cameraViews[targetIndex,viewIndex].minFieldOfView, cameraViews[targetIndex,viewIndex].maxFieldOfView, speedFactor) - myCamera.fieldOfView) *.05f;
								}
							}
							//store the current rotation
							float desiredHeading = Target.eulerAngles.y;
							bool rotationFromWaypoints = false;
							// Heading is taken from the car's current waypoint, pit or main, and
							// damped from the previous frame's value.
							if(IRDSStatistics.GetCurrentCar() != null && cameraViews[targetIndex,viewIndex].getRotationFromWaypoints){
								rotationFromWaypoints = true;
								if(IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().onPits)
									desiredHeading = Mathf.LerpAngle(lastRotation, IRDSWPManager.pitWaypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles.y, RotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
								else
									desiredHeading = Mathf.LerpAngle(lastRotation, IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().waypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles.y, RotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
								lastRotation = desiredHeading;
							}
							float currentRotation = transform.eulerAngles.y;
							//unless overridden, change camera rotation
							if(!overrideRotation && !useDistanceSides)
								currentRotation = Mathf.LerpAngle(currentRotation, desiredHeading, RotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
							//store 'external rotation'
							Quaternion yawRotation = Quaternion.Euler(0, externalRotation.y + currentRotation, 0);
							//unless overridden, change camera position
							if(!overridePosition && !useDistanceSides){
								//store the target height
								float desiredHeight = Target.position.y + Height;
								//store the current height
								float currentHeight = transform.position.y;
								//set the current height based on a damped transition to targetheight
								currentHeight = Mathf.Lerp(currentHeight, desiredHeight, HeightDamping * Time.deltaTime * currentDampingSpeedMultiplier);
								//set the postion to the target
								transform.position = Target.position;
								//apply the distance from target value, considering camera rotation
								transform.position -= yawRotation * (Vector3.forward * Distance);
								//set the height
								Vector3 vec = transform.position;
								vec.y = currentHeight;
								transform.position = vec;
							}
							//if useDistanceSides is active, use a different computation
							if(useDistanceSides){
								//store the target height
								float desiredHeight = Target.position.y + distanceSides.y;
								//store the current height
								float currentHeight = transform.position.y;
								//set the current height based on a damped transition to targetheight
								currentHeight = Mathf.Lerp(currentHeight, desiredHeight, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);
								//store the original car rotation
								Vector3 carRotation = Target.eulerAngles;
								//if the rotation comes from the waypoints, align the target with the current waypoint
								if(rotationFromWaypoints){
									// The target is turned to the waypoint only so the local-space
									// conversions below use the waypoint's frame. It must be
									// turned back before leaving this block.
									if(IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().onPits)
										Target.eulerAngles = IRDSWPManager.pitWaypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles;
									else
										Target.eulerAngles = IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().waypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles;
								}
								//store the camera position relative to the target
								Vector3 localCameraPosition = Target.InverseTransformPoint(transform.position);
								//store the desired side offset
								Vector3 sideOffset = distanceSides;
								//store temporary variable for swing like movement
								Vector3 swungPosition = localCameraPosition;
								// Eases the camera's local position toward distanceSides, which
								// gives a swinging motion.
								swungPosition = Vector3.Lerp(swungPosition,sideOffset, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);
								//set the position
								transform.position = Target.TransformPoint(swungPosition);
								//set the height
								Vector3 vec = transform.position;
								vec.y = currentHeight;
								transform.position = vec;
								//restore the original car rotation
								if(rotationFromWaypoints)
									Target.eulerAngles = carRotation;
							}
							if(!overrideLookAt){
								if(useTargetUpVector)
									transform.LookAt(Target, Target.up);
								else
									transform.LookAt(Target);
							}
							//restore external rotation
							transform.localEulerAngles += new Vector3(externalRotation.x, 0, externalRotation.z);   
							//collision detection and handling
							if(!overrideCollisionCorrection){
								// Subtracting a negative offset puts the ray start Height above
								// the target.
								Vector3 rayCenter = Target.transform.position - new Vector3(0,-Height,0);
								RaycastHit hit ;
								if(Physics.Linecast(rayCenter, transform.position, out hit) && hit.transform != null)
								if(hit.transform.root != Target.root){
									blockedTime += Time.deltaTime;
									// Blocked time builds up only across consecutive blocked
									// frames, since the early return skips the reset.
									if(blockedTime > .01f){
										// The follow distance becomes 0.28 shorter than the hit
										// distance, keeping the camera in front of the obstacle.
										float dist = Vector3.Distance(rayCenter, hit.point) - .28f;
										transform.position = Target.position - (((yawRotation * Vector3.forward) * dist) + new Vector3(0,-Height,0));
									}
									return;
								}
								blockedTime = 0;
							}
							return;
						}
						//if there is no values in height, distance or position, just look at the car
						if(!overrideFieldOfView)
							myCamera.fieldOfView = cameraViews[targetIndex,viewIndex].fieldOfView;
						if(!overridePosition)
							transform.position = cameraViews[targetIndex,viewIndex].transform.position;
						if(!overrideRotation)
						transform.rotation = cameraViews[targetIndex,viewIndex].transform.rotation;
					}
				}
			}
		}
		// Target turns null when the followed object is destroyed; move on to the next car.
		if(targetAssigned && Target == null)
			changeTarget();
	}
	/// <summary>
	/// Change the rotation of the camera to look at the next car in the list
	/// </summary>
	public void changeTarget(){
		if( targetCars.Count>0){
			//if not at the end of the list, go to the next one
			if(targetIndex<targetCars.Count-1 )
				targetIndex++;
			//otherwhise go back to the first
			else 
				targetIndex=0;
			// Rows are padded with null for cars with fewer views, so the current column may be
			// empty for the new car.
			if(!cameraViews[targetIndex,viewIndex])
				changeView();
			//refer the camera's measurements to the new target
			Height = cameraViews[targetIndex,viewIndex].Height;
			HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
			Distance = cameraViews[targetIndex,viewIndex].Distance;
			RotationDamping = cameraViews[targetIndex,viewIndex].RotationDamping;
			HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
			//change the camera to look at the car specified
			IRDSStatistics.CurrentCar = targetCars[targetIndex].GetComponent<IRDSCarControllerAI>();
			
			if(!RoadCameraActive)
				Target = cameraViews[targetIndex,viewIndex].transform;
			else
				Target = IRDSStatistics.CurrentCar.transform;
			targetRigidbody = Target.root.GetComponent<Rigidbody>();
		}
	}
	//change the camera to look at the player's car
	public void ChangeToPlayerCar(){
		if( targetCars.Count>0){
			int counter = 0;
			//cycle through all the cars and check for the player's car
			for(counter = 0; counter < targetCars.Count; counter++){
				//if not at the end of the list, go to the next one
				if(targetIndex < targetCars.Count-1 )
					targetIndex ++;
				//otherwhise go back to the first
				else 
					targetIndex = 0;
				//if the current target is the right one, change the camera to look at it
				if(targetCars[targetIndex].GetCarPilot()){
					if(!cameraViews[targetIndex,viewIndex])
						changeView();
					//refer the camera's measurements to the target
					Height = cameraViews[targetIndex,viewIndex].Height;
					HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
					Distance = cameraViews[targetIndex,viewIndex].Distance;
					RotationDamping = cameraViews[targetIndex,viewIndex].RotationDamping;
					HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
					IRDSStatistics.CurrentCar = targetCars[targetIndex].GetComponent<IRDSCarControllerAI>();
					if(!RoadCameraActive)
						Target = cameraViews[targetIndex,viewIndex].transform;
					else
						Target = IRDSStatistics.CurrentCar.transform;
					targetRigidbody = Target.root.GetComponent<Rigidbody>();
					return;
				}
			}
		}
	}
	//change the rotation of the camera to look at the next car in the list (based on cars' instance ID)
	public void changeTarget(int instanceID){
		if(targetCars.Count>0){
			int counter = 0;
			//cycle through all the cars and ckeck the instance ID
			for(counter = 0; counter < targetCars.Count; counter++){
				//if not at the end of the list, go to the next one
				if(targetIndex<targetCars.Count-1 )
					targetIndex ++;
				//otherwhise go back to the first
				else 
					targetIndex=0;
				//if the current target is the right one, change the camera to look at it
				if(targetCars[targetIndex].GetInstanceID() == instanceID){
					if(!cameraViews[targetIndex,viewIndex])
						changeView();
					//refer the camera's measurements to the target
					Height = cameraViews[targetIndex,viewIndex].Height;
					HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
					Distance = cameraViews[targetIndex,viewIndex].Distance;
					RotationDamping = cameraViews[targetIndex,viewIndex].RotationDamping;
					HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
					IRDSStatistics.CurrentCar = targetCars[targetIndex].GetComponent<IRDSCarControllerAI>();
					if(!RoadCameraActive)
						Target = cameraViews[targetIndex,viewIndex].transform;
					else
						Target = IRDSStatistics.CurrentCar.transform;
					targetRigidbody = Target.root.GetComponent<Rigidbody>();
					return;
				}
			}
		}
	}
	//allow following the next car on the position list
	public void changeTargetbyPosition(){
		if(targetCars.Count>0){
			IRDSStatistics statistics = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
			// With positions counted from 1, index pos is the car one place behind and pos - 2 the
			// car one place ahead.
			int pos = statistics.GetCurrentCarPosition();
			if(pos > statistics.GetAllDrivers().Length-1)
				pos = 0;
			changeTarget(statistics.GetAllDrivers()[pos].GetCarInputs().GetInstanceID());
		}
	}
	//allow following the previous car on the position list
	public void changeTargetbyPositionBackwards(){
		if(targetCars.Count>0){
			IRDSStatistics statistics = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
			int pos = statistics.GetCurrentCarPosition()-2;
			if(pos < 0)
				pos = statistics.GetAllDrivers().Length-1;
			changeTarget(statistics.GetAllDrivers()[pos].GetCarInputs().GetInstanceID());
		}
	}
	//fill the array containing the points where the road camera should look at
	void getRoadPoints(){
		if(GameObject.Find("RoadCamera_Pos")){
			Transform[] tmp = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>();
			roadPoints = new List<Transform>();
			// GetComponentsInChildren includes the parent itself at index 0, which is skipped.
			for(int counter = 1; counter<tmp.Length;counter++){
				roadPoints.Add(tmp[counter].transform);
			}
		}
	}
	//choose the closest roadpoint in the array
	void NavigateToRoadpoints(){
		float dist = 0;
		float closestDist = float.MaxValue;
		if(roadPoints == null)
			return;
		for(int counter=0;counter < roadPoints.Count;counter++){
			// Distance is measured in Target's local space, so it equals world distance only at
			// unit scale.
			dist = Target.InverseTransformPoint(roadPoints[counter].position).magnitude;
			if(dist < closestDist){
				closestDist = dist;
				pointIndex = counter;	
			}
		}
		// The camera jumps only when the nearest point changes and otherwise stays fixed beside
		// the track.
		if(lastPointIndex != pointIndex)
			transform.position = roadPoints[pointIndex].position;
		lastPointIndex = pointIndex;
	}
	//go through the waypoints in the order they are stored, moving the camera closer each time
	void initialRaceView(){
		//if the player holds a key, stop the movement
		if(Input.anyKey){
			InitialView = false;
			lastDelayTime = Time.time;
			IRDSStatistics.countdownStartTime = Time.time;
		}
		//if the list exists
		if(IRDSWPManager.mainWaypoints!=null){
			//store the current relative position
			waypointOffset = IRDSWPManager.mainWaypoints[pointIndex].InverseTransformPoint(Target.position);
			//if the magnitude is low enough
			if(waypointOffset.magnitude <= 15){
				//move the camera to the next waypoint with a factor based on its speed
				flyVelocity = Vector3.Slerp(slerpStart, Target.InverseTransformPoint(IRDSWPManager.mainWaypoints[pointIndex].position), (100f/waypointOffset.magnitude) * Time.deltaTime) * initialViewSpeed;
				// Adds an upward drift of initialViewSpeed / 5, which is 10 units per second at
				// 50.
				targetRigidbody.velocity = Target.TransformDirection(new Vector3(flyVelocity.x, flyVelocity.y + initialViewSpeed/5, flyVelocity.z));
				//look at the next waypoint
				if(useTargetUpVector)
					Target.LookAt(IRDSWPManager.mainWaypoints[pointIndex].position, IRDSWPManager.mainWaypoints[pointIndex].up);
				else
					Target.LookAt(IRDSWPManager.mainWaypoints[pointIndex].position);
				//increment the waypoints' counter
				pointIndex++;
				//if the list is finished go back to the first one
				if (pointIndex>=IRDSWPManager.mainWaypoints.Count) {
					pointIndex=0;
				}
			}
		}else{
			InitialView = false;
		}
	}
	/// <summary>
	/// Change the rears' position of the camera view
	/// @return the current camera position
	/// </summary>
	public Transform changeView(){
		if( targetCars.Count>0){
			if(RoadCameraActive)
				return Target;
			//go to the next view, skipping empty ones, once round the views at most
			int views = 0;
			// Skips empty slots, going once round the views at most.
			do{
				//if not at the end of the list, go to the next one
				if(viewIndex < cameraViews.GetLength(1) - 1)
					viewIndex ++;
				//otherwhise go back to the first
				else 
					viewIndex = 0;
			}while(!cameraViews[targetIndex,viewIndex] && ++views < cameraViews.GetLength(1));
			// Exterior views follow the car on a spring; other views follow their mount.
			if(cameraViews[targetIndex,viewIndex].name == "ExteriorViewFar" || cameraViews[targetIndex,viewIndex].name == "ExteriorViewNear"){
				Target = targetCars[targetIndex].transform;
			}else{
				Target = cameraViews[targetIndex,viewIndex].transform;
			}
			targetRigidbody = Target.root.GetComponent<Rigidbody>();
			//edit camera spring parameters accordingly
			Height = cameraViews[targetIndex,viewIndex].Height;
			HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
			Distance = cameraViews[targetIndex,viewIndex].Distance;
			RotationDamping = cameraViews[targetIndex,viewIndex].RotationDamping;
			HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
			distanceSides = cameraViews[targetIndex,viewIndex].distanceSides;
			sidesDamping = cameraViews[targetIndex,viewIndex].sidesDamping;
			myCamera.fieldOfView = cameraViews[targetIndex,viewIndex].fieldOfView;
		}
		return Target;
	}
	/// <summary>
	/// Change the rears' position of cameras in view, until the given one is reached
	/// @param the desired camera position
	/// @return the current camera position
	/// </summary>
	public Transform changeView(string preferred){
		if( targetCars.Count>0){
			if(RoadCameraActive )
				return Target;
			viewIndex = 0;
			int counter = 0;
			// Same children in the same order as initializeViews, so the counter matches the
			// column. The last name match wins, and no match leaves 0.
			IRDSCameraPosition[] newPos = targetCars[targetIndex].transform.GetComponentsInChildren<IRDSCameraPosition>();
			foreach(IRDSCameraPosition c in newPos){
				if(c.transform.name == preferred)
					viewIndex = counter;
				counter ++;
			}
			Height = cameraViews[targetIndex,viewIndex].Height;
			HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
			Distance = cameraViews[targetIndex,viewIndex].Distance;
			RotationDamping = cameraViews[targetIndex,viewIndex].RotationDamping;
			HeightDamping = cameraViews[targetIndex,viewIndex].HeightDamping;
			distanceSides = cameraViews[targetIndex,viewIndex].distanceSides;
			sidesDamping = cameraViews[targetIndex,viewIndex].sidesDamping;
			if(cameraViews[targetIndex,viewIndex].name == "ExteriorViewFar" || cameraViews[targetIndex,viewIndex].name == "ExteriorViewNear"){
				Target = targetCars[targetIndex].transform;
				targetRigidbody = Target.root.GetComponent<Rigidbody>();
				return Target;
			}else{
				Target = cameraViews[targetIndex,viewIndex].transform;
				targetRigidbody = Target.root.GetComponent<Rigidbody>();
				return Target;
			}
		}
		return Target;
	}
	//fill the container for camera views, ordering cameras correctly
	void initializeViews(){
		int carIndex =0;
		int viewCount = 0;
		int maxViews = 0;
		foreach(IRDSCarControllInput C in targetCars){
			viewCount = 0;
			foreach(IRDSCameraPosition pos in C.transform.GetComponentsInChildren<IRDSCameraPosition>()){
				viewCount ++;
				if(viewCount > maxViews)
					maxViews = viewCount;
			}
			carIndex ++;
		}
		// The first pass sizes the columns to the car with the most views; other cars keep
		// trailing null slots.
		cameraViews= new IRDSCameraPosition[targetCars.Count,maxViews];
		carIndex =0;
		viewCount = 0;
		foreach(IRDSCarControllInput C in targetCars){
			viewCount = 0;
			foreach(IRDSCameraPosition pos in C.transform.GetComponentsInChildren<IRDSCameraPosition>()){
				cameraViews[carIndex,viewCount] = pos;
				viewCount ++;							
			}
			carIndex ++;
		}
	}
	//find the target's index in the array
	int FindTargetIndex(){
		for(int i = 0; i < targetCars.Count;i++){
			// Matches whether Target is the car or a mount under it, as long as the car is a root
			// object; falls back to 0.
			if(targetCars[i].gameObject == Target.root.gameObject)
				return i;
		}
		return 0;
	}
}
