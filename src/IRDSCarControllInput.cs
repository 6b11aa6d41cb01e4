/*
 * Turns throttle, brake, steering, handbrake and clutch requests into drivetrain and wheel
 * commands on each physics step, with traction control, ABS, stability braking and steering help
 * applied along the way. Setters store the raw requests, carController filters them in
 * FixedUpdate, and the results are read back through the getters and the brake and inputTorque
 * properties. Awake caches the drivetrain, rigidbody and collider bounds; Start then labels the
 * wheels by position, splits the car's weight across them and sets the centre of mass, inertia and
 * top speed. Without an IRDSDrivetrain the car counts as externally simulated: throttle passes
 * through unchanged and gear shifts only move a counter.
 */
using UnityEngine;

public class IRDSCarControllInput : MonoBehaviour {

	public IRDSWheel[] Wheels;
	public float handBrakeInput;
	public float steerInput;
	public Transform centerOfMassTransform;
	public float inputSteerP;
	public float maxSteerAngle;
	public float topSpeed;
	public  bool carPilot;
	private  bool isGoPits=false;
	/// <summary>
	/// ABS cuts the brake when a wheel's |slip ratio / max slip ratio| times (1 - absSlip) exceeds
	/// 1; with 0.45 that means a ratio above about 1.82. Zero disables ABS.
	/// </summary>
	public float absSlip = 0.45f;
	/// <summary>
	/// Traction control acts when the largest slip ratio times (1 - tclSlip) exceeds 1; with 0.8
	/// the slip must pass 5. Zero disables it.
	/// </summary>
	public float tclSlip=0.8f;
	public float tclMinSpeed=0.001f;
	/// <summary>
	/// Brake factor put on the outer rear wheel when stability braking acts, capped at 2000 / that
	/// wheel's BrakeFrictionTorque; zero disables it.
	/// </summary>
	public float escFactor=0.5f;
	public float steerHelpFactor=0.5f;
	/// <summary>
	/// After a shift above gear 2, automatic throttle ramps linearly from 0 to full over this many
	/// seconds.
	/// </summary>
	public float shiftDuration = 0.8f;
	/// <summary>
	/// Scales the box-shaped inertia tensor computed in SetCenterOfMass.
	/// </summary>
	public float inertiaMultiplier = 1f;
	public bool digitalControl;
	public bool absTriggered;
	public bool escTriggered;
	public bool tclTriggered;
	public bool steerHelpTriggered;
	public bool absEnable=true;
	public bool escEnable=true;
	public bool tclEnable=true;
	public bool steerHelpEnable=true;
	/// <summary>
	/// Counter-steer offset that SteerHelp carries between frames and keeps within -1 to 1.
	/// </summary>
	public float clampFactor;
	public float inputClutch;
	public bool startEngine;
	public bool grassSound;
	public bool gravelSound;
	public  IRDSSoundController soundController;
	public  IRDSWing[] wings;
	public  IRDSCarVisuals carVisuals;
	public  IRDSAerodynamicResistance airResistance;
	public IRDSAntiRollBar[] antirollbars;
	public IRDSCarDamage carDamage;
	public IRDSPlayerControls playerControls;
	public Rigidbody body;
	public Vector3 bodyVelocity;
	public bool auto1;
	public bool auto2;
	public bool auto3;
	public bool activateNitro;
	public bool activatePoliceSiren;
	public bool isTopSpeedLimited;
	public IRDSCarControllInput trailer;
	/// <summary>
	/// Starting at -100 lets an engine start request right after load pass the wait check, as long
	/// as crank plus starting time stays under 100 seconds.
	/// </summary>
	public float lastEngineStart = -100f;
	/// <summary>
	/// Collider bounds measured in Awake with the car placed at the origin and unrotated, so the
	/// size follows the car's own axes.
	/// </summary>
	public Bounds carSize;
	/// <summary>
	/// Changed only by shiftUp and shiftDown when no drivetrain is present.
	/// </summary>
	public int targetGearExtarnelPhysics;
	public float rpmExternalPhysics;
	public float maxRpmExternalPhysics;
	public int gearRatiosLengthExternalPhysics;
	public float[] gearSpeedsExternalCarPhysics;
	public bool allTiresOffGround;
	public float topSpeedLimit = 100f;
	/// <summary>
	/// After CalcMassFraction these hold normalised shares that add up to 1, not distances.
	/// </summary>
	public float frontAxleDist;
	public float rearAxleDist;
	public bool overrideBrake;

	/// <summary>
	/// Set by the last controller pass: false as soon as any wheel reports zero compression.
	/// </summary>
	private bool OnGround = true;  	
	private bool OnTrack = true;
	private bool isThirdPartyPhysics;	
	private Transform thisTransform;	
	private float slipvelo;
	private float wheelSlip;
	private float actualInputTorque;
	private float actualBrake;
	private float carSpeed;
	private float driftAngle;
	private IRDSDrivetrain drivetrain;
	private float lastTimeShift;
	private float _inputTorque;
	private float _brake;
	/// <summary>
	/// Filled by findIRDSWheelsPosition and used by escFilter; they stay 0 when no wheel is classed
	/// as rear left or rear right.
	/// </summary>
	private int rearLeftWheelIndex;
	private int rearRightWheelIndex;

	public bool GetOnGround(){return OnGround;}
	public bool GetOnTrack(){return OnTrack;}
	public float GetTopSpeed(){return topSpeed;}
	public float GetCarSpeed(){return carSpeed;}
	public void SetCarSpeed(float speed){carSpeed=speed;}
	public float GetTCLSlip(){return tclSlip;}
	public void SetTCLSlip(float tclSlip){this.tclSlip=tclSlip;}
	public void SetABSSlip(float absSlip){this.absSlip=absSlip;}
	public float GetABSSlip(){return absSlip;}
	public float GetTCLMinSPD(){return tclMinSpeed;}
	public void SetTCLMinSPD(float tclMinSPD){tclMinSpeed=tclMinSPD;}
	public float GetescFactor(){return escFactor;}
	public void SetescFactor(float escfactor){escFactor = escfactor;}
	public float GetSteerHelpFactor(){return steerHelpFactor;}
	public void SetSteerHelpFactor(float SteerHelpfactor){steerHelpFactor = SteerHelpfactor;}
	public void SetDigitalControl(bool digital){digitalControl=digital;}
	public bool GetDigitalControl() {return digitalControl;}
	public float GetSlipVelo(){ return slipvelo; }
	/// <summary>
	/// Returns the brake after filtering, which ABS may have set to 0 or the reverse swap may have
	/// replaced with throttle.
	/// </summary>
	public float GetBrakeInput(){ return actualBrake;					
	}
	public float GetMaxRpms(){
		return drivetrain.MaxRpm;
	}
	public float GetRpms(){
		return drivetrain.Rpm;
	}
	public float GetLastShiftTime(){return lastTimeShift;}
	public bool GetCarPilot(){return carPilot;}
	public void SetCarPilot(bool flag){ carPilot=flag;}

	public void setBrakeInput(float brake1){
		// Goes through the brake property, so it only sets the raw _brake that carController reads
		// on the next FixedUpdate.
		brake = Mathf.Clamp01(brake1);
	}
	public void setThrottleInput(float throttle){
		inputTorque = Mathf.Clamp01(throttle);
	}
	public void setSteerInput(float SteerInput){
		steerInput =Mathf.Clamp(SteerInput,-1f,1f);
	}
	public void setHandBrakeInput(float Hbrake){
		handBrakeInput=Mathf.Clamp01(Hbrake);
	}
	public void setClutchInput(float clutch){
		inputClutch=Mathf.Clamp01(clutch);
	}
	public void StartEngine(){
		drivetrain.StartEngine();
	}
	public IRDSDrivetrain GetDrivetrain(){
		return drivetrain;
	}
	public IRDSWheel[] GetIRDSWheels(){
		return Wheels;
	}
	public bool GetGoPits(){
		return isGoPits;
	}
	public void SetGoPits(bool _goPits){
		isGoPits=_goPits;
	}
	public float GetSteerInput(){return steerInput;}
	public float GetThrottleInput(){return actualInputTorque;}
	public float GetHandBrakeInput(){return handBrakeInput;}
	public float GetClutchInput(){return inputClutch;}
	public int GetGearInput(){return drivetrain.currentGear;}
	public void SetTopSpeedExternalPhysics(float value){
		topSpeed=value;
	}
	//Hidde general property to use car without drivetrain physics
	public float brake {
		// Reads give the brake value processed by the last controller pass, while writes set the
		// raw request, so a written value is not read back until the next FixedUpdate has run.
		get { return actualBrake; }
		set { _brake = value; }
	}
	//Hidden general property to use car without drivetrain physics
	public float inputTorque {
		// Same split as brake: reads return the filtered throttle and writes set the raw throttle.
		get { return actualInputTorque; }
		set { _inputTorque = value; }
	}

	//Accessor for soundController used by other scripts
	public IRDSSoundController GetSoundController(){
		return soundController;
	}

	//Accessor for IRDSWings used by other scripts
	public IRDSWing[] GetWings(){
		return wings;
	}

	//Accessor for IRDSCarVisuals used by other scripts
	public IRDSCarVisuals GetCarVisuals(){
		return carVisuals;
	}

	//Accessor for IRDSAerodynamicResistance used by other scripts
	public IRDSAerodynamicResistance GetAerodynamicResistance(){
		return airResistance;
	}

	//Accessor for IRDSAntiRollBars used by other scripts
	public IRDSAntiRollBar[] GetAntiRollBars(){
		return antirollbars;
	}

	//Accessor for IRDSCarDamage used by other scripts
	public IRDSCarDamage GetCarDamage(){
		return carDamage;
	}

	//Accessor for IRDSPlayerControls used by other scripts
	public IRDSPlayerControls GetPlayerControls(){
		return playerControls;
	}

	void Awake(){
		if (drivetrain == null)
			drivetrain = GetComponent(typeof(IRDSDrivetrain)) as IRDSDrivetrain;
		if(body == null){
			body = GetComponent<Rigidbody>();
		}
		// thisTransform must be cached before CarSize, which moves and measures it.
		thisTransform=transform;
		carSize=CarSize();
		if (trailer != null) {
			// Detaching the trailer lets it move on its own; the car then passes its inputs to it
			// every step.
			trailer.transform.parent = null;
		}

	}
	/// <summary>
	/// Weighs each wheel by the lever rule: each axle's distance along z from the centre of mass is
	/// normalised, and each wheel gets the other axle's share divided by its own axle's wheel
	/// count. Example: front 1.2 and rear 1.8 give 0.4 and 0.6, so each of two front wheels gets
	/// 0.3 and each rear wheel 0.2. Needs centerOfMassTransform and the WheelPosition labels from
	/// findIRDSWheelsPosition.
	/// </summary>
	void CalcMassFraction(){
		if (drivetrain) {
			frontAxleDist = 0;
			rearAxleDist = 0;
			int frontWheelCount = 0;
			int rearWheelCount = 0;
			foreach(IRDSWheel wheel in Wheels){
				if(wheel.WheelPosition=="FR" || wheel.WheelPosition=="FL"){
					// The distance is overwritten for each wheel, so the last front wheel in the
					// array decides it; the same holds for the rear.
					frontAxleDist =  Mathf.Abs(centerOfMassTransform.InverseTransformPoint(wheel.transform.position).z);
					frontWheelCount++;
				}
				if(wheel.WheelPosition=="RR" || wheel.WheelPosition=="RL"){
					rearAxleDist =  Mathf.Abs(centerOfMassTransform.InverseTransformPoint(wheel.transform.position).z);
					rearWheelCount++;
				}
			} 
			float total = frontAxleDist + rearAxleDist;
			frontAxleDist /= total;
			rearAxleDist /= total;
			foreach(IRDSWheel wheel in Wheels)
			{
				if(wheel.WheelPosition=="FR" || wheel.WheelPosition=="FL"){
					wheel.MassFraction = rearAxleDist/frontWheelCount;
				}
				if(wheel.WheelPosition=="RR" || wheel.WheelPosition=="RL"){
					wheel.MassFraction = frontAxleDist/rearWheelCount;
				}
				//change Mass Fractions, so it have effect in ride height;
				wheel.SetSuspension();
			}
		}
	}

	void Start () {
		if (Wheels == null)
			Wheels = thisTransform.GetComponentsInChildren<IRDSWheel>();
		if (soundController == null) {
			soundController = GetComponent<IRDSSoundController>();
		}

		if (drivetrain) {
			if (wings == null) {
				wings = GetComponents<IRDSWing>();
			}
			if (carVisuals == null) {
				carVisuals = GetComponent<IRDSCarVisuals>();
			}
			if (airResistance == null) {
				airResistance = GetComponent<IRDSAerodynamicResistance>();
			}
			if (antirollbars == null) {
				antirollbars = GetComponents<IRDSAntiRollBar>();
			}
			if (carDamage == null) {
				carDamage = GetComponent<IRDSCarDamage>();
			}
			if (playerControls == null) {
				playerControls = GetComponent<IRDSPlayerControls>();
			}
				
			// The labelling must run before CalcMassFraction, which reads WheelPosition, and
			// SetCenterOfMass comes after carDamage is looked up so that it receives the bounds.
			findIRDSWheelsPosition();
			CalcMassFraction();

			if (drivetrain.Automatic && drivetrain.automaticClucth == false) {
				drivetrain.automaticClucth = true;
			}
			SetCenterOfMass();
			foreach (IRDSWheel wheel in Wheels) {
				// The last wheel with a non-zero maximum steering angle sets maxSteerAngle.
				maxSteerAngle = wheel.MaxSteeringAngle != 0 ? wheel.MaxSteeringAngle : maxSteerAngle;
			}

			// Engine rpm divided by the final drive and top gear ratios gives wheel rpm; times the
			// circumference of Wheels[0] gives metres per minute, and times 60/1000 gives km/h.
			// Example: 7000 / (4 × 0.8) = 2187.5 rpm, times 2π × 0.3 ≈ 4123 m/min, which is about
			// 247.4 km/h.
			topSpeed = drivetrain.MaxRpm / (drivetrain.FinalDriveRatio * drivetrain.GearRatios [drivetrain.GearRatios.Length - 1]) * Wheels [0].Radius * 2 * Mathf.PI * 60 / 1000;
		} else {
			// Externally simulated cars fall back to a top speed of 10 when none was set.
			if (topSpeed == 0) {
				topSpeed = 10;
			}
			isThirdPartyPhysics = true;
		}
	}

	/// <summary>
	/// Scales the centre-of-mass marker's local position by the car's localScale, then sets the
	/// inertia of a solid box matching carSize and scales it by inertiaMultiplier.
	/// </summary>
	public void SetCenterOfMass(){
		if (centerOfMassTransform) {
			this.GetComponent<Rigidbody>().centerOfMass = new Vector3 (centerOfMassTransform.localPosition.x * transform.localScale.x, centerOfMassTransform.localPosition.y * transform.localScale.y, centerOfMassTransform.localPosition.z * transform.localScale.z);
		}
		GetComponent<Rigidbody>().maxAngularVelocity = 10f;
		if (carDamage != null) {
			carDamage.boundsZ=carSize.size.z;
			carDamage.boundsX=carSize.size.x;
			carDamage.boundsY=carSize.size.y;
		}

		//inertia
		float m=GetComponent<Rigidbody>().mass;
		// Box formula m/12 × (a² + b²) using the two sides across each axis. Example: mass 1200
		// with width 1.8 and length 4.5 gives 100 × (3.24 + 20.25) ≈ 2349 about the vertical axis.
		float inertiaY=(1f / 12f)*m*(carSize.size.x*carSize.size.x+carSize.size.z*carSize.size.z);
		float inertiaX=(1f / 12f)*m*(carSize.size.y*carSize.size.y+carSize.size.z*carSize.size.z);
		float inertiaZ=(1f / 12f)*m*(carSize.size.y*carSize.size.y+carSize.size.x*carSize.size.x);

		GetComponent<Rigidbody>().inertiaTensor=new Vector3(inertiaX,inertiaY,inertiaZ);
		GetComponent<Rigidbody>().inertiaTensor *= inertiaMultiplier;
		GetComponent<Rigidbody>().useConeFriction=false;


	}
	void FixedUpdate(){
		if (body) {
			// Speed is the absolute forward component of the local velocity, so it is positive
			// when reversing and ignores sideways sliding.
			bodyVelocity = thisTransform.InverseTransformDirection(body.velocity);
			carSpeed=Mathf.Abs(bodyVelocity.z);
		}
		else
			carSpeed=0;
		carController();
	}

	public void shiftUp(){
		if (isThirdPartyPhysics) {
			targetGearExtarnelPhysics++;
			return;
		}
		// This timestamp drives the throttle ramp in carController; it is separate from the
		// drivetrain's own lastTimeShifted.
		lastTimeShift=Time.time;
		if(drivetrain.autoHeel_ToeBrakeTech)
			inputTorque=0;
		drivetrain.ShiftUp();				
	}
	public void shiftDown(){
		if (isThirdPartyPhysics) {
			targetGearExtarnelPhysics--;
			return;
		}

		lastTimeShift=Time.time;
		drivetrain.ShiftDown();
	}
	void carController(){


		// The brake starts from the raw request on each step; the reverse swap and the ABS check
		// in SteerHelp may change it afterwards.
		actualBrake=_brake;

		if (drivetrain) {
			// A start request waits until crank time plus starting time has passed since the last
			// start.
			if (startEngine && Time.time - lastEngineStart > drivetrain.engineCrankTime + drivetrain.engineStartingTime) {
				drivetrain.StartEngine();
				startEngine = false;
				lastEngineStart = Time.time;
			}
			//set values for trailer try to mimic input
			if (trailer != null) {
				trailer.brake = brake;
				trailer.handBrakeInput = handBrakeInput;
				// At this point actualInputTorque still holds the previous step's throttle,
				// because it is recomputed just below.
				trailer.inputTorque = inputTorque;
				trailer.steerInput = steerInput;
			}

			float tractionCorrected = tractionFilter (_inputTorque);
			// Only 85% of the traction control cut is applied. Example: a raw throttle of 1
			// filtered to 0.2 becomes 1 - 0.8 × 0.85 = 0.32.
			tractionCorrected = _inputTorque - (_inputTorque - tractionCorrected) * 0.85f;
			tractionCorrected = Mathf.Clamp01 (tractionCorrected);
			actualInputTorque = tractionCorrected;

			//Inverte controle quando for pra ré
			if (drivetrain.Automatic && drivetrain.currentGear == 0) {
				actualInputTorque = _brake;
				actualBrake = _inputTorque;
			}

			if (drivetrain.Automatic) {
				// Automatic shifting runs for player cars, and for AI cars only once the race may
				// start; playerControls must be present here.
				if ((playerControls.isAISystemActive == false) || (playerControls.isAISystemActive == true && IRDSStatistics.GetCanRace())) {
					bool shiftedUp = false;
					//check autoShift
					if (_inputTorque > drivetrain.minThrottleToShiftup && carSpeed >= (drivetrain.gearSpeed [drivetrain.currentGear] * 0.99f) * drivetrain.shiftUpRpmPercent || carSpeed >= (drivetrain.gearSpeed [drivetrain.currentGear] * drivetrain.maxRPMPercentageToShiftUp)) {
						// No upshift from gear 0, from the top gear, or within ShiftSpeed seconds
						// of the previous shift.
						if (drivetrain.currentGear != 0 && drivetrain.currentGear < drivetrain.GearRatios.Length - 1 && Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed) {
							shiftUp ();
							shiftedUp = true;
						}
					}

					if (!shiftedUp) {
						if (drivetrain.currentGear == 1 && drivetrain.Automatic && Time.time - drivetrain.lastTimeShifted < drivetrain.ShiftSpeed) { //shift from retension blocks engine
							actualInputTorque *= 0.6f;             
						}

						int gearChestTarget = drivetrain.currentGear;
						if (_inputTorque < drivetrain.maxThrottleToShiftDown && carSpeed <= (drivetrain.gearSpeed [gearChestTarget] * drivetrain.shiftDownRpmPercent) || (carSpeed <= drivetrain.gearSpeed [gearChestTarget] * drivetrain.minRPMPercentageToShiftDown)) {
							// Only gears above 2 step down; the loop walks down while speed is
							// under the target gear's shift-down point, stopping at gear 2, and
							// then changes gear in one step.
							if (drivetrain.currentGear>2) {  
								while (carSpeed <= (drivetrain.gearSpeed [gearChestTarget] * drivetrain.shiftDownRpmPercent) && gearChestTarget > 2) {
									gearChestTarget--;
								}

								if (Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
									drivetrain.changeGearToTarget (gearChestTarget,drivetrain.ShiftSpeed);
								
							}                   
						}                                    

						//on shifting up delay is where you put the shifting time you wish
						float delay = Mathf.Clamp01 ((Time.time - lastTimeShift) / shiftDuration);

						if (drivetrain.currentGear > 2 && drivetrain.Automatic) {
							// Example: with shiftDuration 0.8, a throttle 0.2 s after a shift is
							// multiplied by 0.25.
							actualInputTorque *= delay;
						}
					}
					//Lock car if break while stoping
					if (drivetrain.Automatic && drivetrain.currentGear >= 1 && _brake>0.1f && carSpeed < 1) {
						drivetrain.currentGear = 0;
						drivetrain.gearWanted = 0;
					}
					//Unlock car while running
					if (drivetrain.Automatic && drivetrain.currentGear<=1 && _inputTorque>0.1f && carSpeed < 1) {
						drivetrain.currentGear = 2;
						drivetrain.gearWanted = 2;
					}

				}
			}

			//check maxgear speed to cut off the torque
			if(isTopSpeedLimited && carSpeed>topSpeedLimit)
				actualInputTorque = 0;

			//set torque to drivetrain drivetrain to apply torque
			drivetrain.throttleInput = inputTorque;
			//activae nitro
			drivetrain.useNitro = activateNitro;
			//Clutch control
			if (drivetrain.automaticClucth == false)
				drivetrain.clutchInput = inputClutch;
			else if (brake!=0 || handBrakeInput != 0)
				drivetrain.clutchInput = 0.3f;

			// A wheel counts as on track only when its material friction is exactly 1.
			bool[] onTrackSurface=new bool[Wheels.Length];

			float rotationDrift = 0f;

			int wheelIndex=0;

			// SteerHelp runs before the flags below are reset, so its airborne check sees the
			// previous step's OnGround; the ABS cut it makes to actualBrake still reaches the
			// wheels through the brake getter in the loop.
			float helpedSteer=SteerHelp(steerInput);
			bool isSkidding=false;
			OnGround=true;
			allTiresOffGround = true;
			OnTrack=false;  
			slipvelo=0f;

			for ( int i = 0 ; i < Wheels.Length ; i ++ ) {
				Wheels[i].BrakeFactor=brake;
				Wheels[i].HandBrakeFactor=handBrakeInput;
				Wheels[i].AccumulatedSteer=Mathf.Clamp(helpedSteer,-1f,1f);
				slipvelo+=Wheels[i].SlipVelocity;
				if(Wheels[i].materialFriction==1f)
				{
					onTrackSurface[wheelIndex]=true;
				}

				// Skidding needs |SlipVelocity| × 0.07 - 0.3 above 0.2, which is a slip velocity
				// above about 7.14, and on a track surface.
				rotationDrift=Mathf.Abs(Wheels[i].SlipVelocity)*0.07f-0.3f;
				if(onTrackSurface[wheelIndex]==true)
					OnTrack=true;
				if(rotationDrift>0.2f && onTrackSurface[wheelIndex]==true)
					isSkidding=true;
				if (Wheels [i].Compression == 0)
					OnGround = false;
				else
					allTiresOffGround = false;
				wheelIndex++;
			}
			// Runs after the loop so that its brake factor overrides the one the loop gave the
			// outer rear wheel.
			escFilter();
			slipvelo/=Wheels.Length;
			if (isSkidding) {

				// soundController must exist whenever a drivetrain is present.
				soundController.isSkid = true;
			} else {
				soundController.isSkid = false;
			}

		} else {
			// With no drivetrain the raw throttle and brake pass through unfiltered.
			actualInputTorque = _inputTorque;
		
		}
	}
	/// <summary>
	/// Labels wheels by the signs of their local x and z; a wheel with x or z exactly 0 keeps its
	/// old label, and with several rear wheels on one side the last one sets the stored index.
	/// </summary>
	void findIRDSWheelsPosition(){
		int i=0;
		foreach (IRDSWheel wheel in Wheels) {
			float position_x=thisTransform.InverseTransformPoint(wheel.transform.position).x;
			float position_z=thisTransform.InverseTransformPoint(wheel.transform.position).z;
			//front left wheel
			if(position_x<0 && position_z>0)
			{
				Wheels[i].WheelPosition="FL";
			}
			//front right wheel
			else if(position_x>0 && position_z>0)
			{
				Wheels[i].WheelPosition="FR";
			}
			//rear left wheel
			else if(position_x<0 && position_z<0)
			{
				Wheels[i].WheelPosition="RL";
				rearLeftWheelIndex=i;
			}
			//rear right wheel
			else if(position_x>0 && position_z<0)
			{
				Wheels[i].WheelPosition="RR";
				rearRightWheelIndex=i;
			}
			i++;
		}
	}
	void escFilter(){
		escTriggered=false;
		Vector3 velocity = bodyVelocity;	
		// Drift angle in degrees between the velocity and the car's forward axis; positive means
		// the velocity points toward local +x.
		driftAngle= Mathf.Atan2(velocity.x,velocity.z)*Mathf.Rad2Deg;
		if(escFactor != 0 && escEnable){
			// Above speed 8, a drift beyond +3° brakes the rear right wheel and beyond -3° the
			// rear left. Example: escFactor 0.5 with BrakeFrictionTorque 5000 is capped at 0.4.
			if(carSpeed>8)
			{
				//right escfilder
				if(driftAngle>3)
				{
					Wheels[rearRightWheelIndex].BrakeFactor=Mathf.Clamp((1f*escFactor), 0f, 2000f/Wheels[rearRightWheelIndex].BrakeFrictionTorque);
					escTriggered=true;
				}
				if(driftAngle<-3)
				{
					Wheels[rearLeftWheelIndex].BrakeFactor=Mathf.Clamp((1f*escFactor), 0f, 2000f/Wheels[rearLeftWheelIndex].BrakeFrictionTorque);
					escTriggered=true;
				}

			}
		}
		
	}

	/// <summary>
	/// Returns the throttle reduced from the worst normalised slip (ratio or angle) among the
	/// drivetrain's wheels; it is skipped below tclMinSpeed and in gear 1. Example: tclSlip 0.8 and
	/// a worst slip of 6 give exceeding 1.2, so the throttle becomes 0.3.
	/// </summary>
	float tractionFilter(float accel){
		tclTriggered=false;
		if (carSpeed < tclMinSpeed)
			return accel;
		if (tclSlip != 0 && tclEnable && drivetrain.currentGear!=1) {			
			wheelSlip = 0f;
			float maxSlip = float.MinValue;
			for (int i = 0; i < drivetrain.Wheels.Length; i++) {
				wheelSlip = Mathf.Max(Mathf.Abs(drivetrain.Wheels[i].CurrentSlipRatio/drivetrain.Wheels[i].MaxSlipRatio),Mathf.Abs(drivetrain.Wheels[i].CurrentSlipAngle/drivetrain.Wheels[i].MaxSlipAngle));
				if(wheelSlip>maxSlip )
					maxSlip=wheelSlip;
			}
			float exceeding = maxSlip * (1 - tclSlip);
			if (exceeding > 1) {			
				tclTriggered=true;
				accel = Mathf.Clamp01(1.5f - exceeding);
			}
		}
		return accel;

	}

	float SteerHelp(float steer){
		// While airborne the steering is returned unchanged and the ABS check below is skipped
		// too.
		if (!OnGround)
			return(steer);
		steerHelpTriggered = false;
		float slipangle = 0f;
		int j=0;
		absTriggered=false;
		for (int i = 0; i < Wheels.Length; i++) {
			if (Wheels [i].MaxSteeringAngle != 0) {
				// Only wheels that can steer add to the average slip angle.
				slipangle += Wheels [i].CurrentSlipAngle / Wheels [i].MaxSlipAngle;
				j++;
			}
			if(absSlip!=0 && absEnable){
				if (brake != 0) {
					float exceeding = Mathf.Abs (Wheels [i].CurrentSlipRatio / Wheels [i].MaxSlipRatio)*(1-absSlip);
					// Any single wheel over the limit sets the whole brake to 0; because brake
					// reads actualBrake, the wheels after it in this loop then see no brake.
					if (exceeding > 1 && carSpeed>6 && brake>0) {
						absTriggered = true;
						actualBrake = 0;
					}
				}
			}
		}
		if (steerHelpFactor != 0 && steerHelpEnable) {
			if (drivetrain == null || drivetrain.currentGear != 0) {
				slipangle /= j;
				// Counter-steering is detected when the average slip angle times (1 -
				// steerHelpFactor) exceeds 1; the offset then grows by 0.01 per step against the
				// steering direction, and otherwise decays by 0.1 per step and snaps to 0 within
				// ±0.1.
				bool counterSteering=(slipangle * (1 - steerHelpFactor) > 1);
				if (counterSteering && steer > 0) {
					clampFactor -= 0.01f;
				} else if (counterSteering && steer < 0) {
					clampFactor += 0.01f;
				} else if (clampFactor > 0.1f) {
					clampFactor -= 0.1f;
				} else if (clampFactor < -0.1f) {
					clampFactor += 0.1f;
				} else {
					clampFactor = 0;
				}
				clampFactor = Mathf.Clamp (clampFactor, -1, 1);
				Vector3 velocity = bodyVelocity;	
				driftAngle= Mathf.Atan2(velocity.x,velocity.z)*Mathf.Rad2Deg;
				steer += clampFactor;
				if (Mathf.Abs (driftAngle) > 1f && carSpeed>3 && velocity.z > 0) {
					// Adds steering toward the drift while moving forward. Example: a 10° drift
					// with maxSteerAngle 30 and steerHelpFactor 0.5 adds 10/60 × 0.5 ≈ 0.083.
					steer += Mathf.Clamp ((driftAngle) / (maxSteerAngle * 2), -1, 1) * (1f-steerHelpFactor);
				}
			}
		}
		return Mathf.Clamp (steer, -1f, 1f);
	}



	Bounds CarSize(){
		Bounds bound;
		Quaternion currentRotation = thisTransform.rotation;
		Vector3 currentPosition = thisTransform.position;
		// The car is placed at the origin and unrotated for the measurement so the world-space
		// collider bounds line up with its own axes; the pose is restored afterwards.
		thisTransform.rotation = Quaternion.Euler(Vector3.zero);
		thisTransform.position = Vector3.zero;

		// The bounds start as a zero-size box at the origin, so they always contain the car's
		// pivot point.
		bound = new Bounds (thisTransform.position, Vector3.zero);
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach (Collider col in cols)
		{
			bound.Encapsulate(col.bounds);
		}

		thisTransform.rotation=currentRotation;
		thisTransform.position=currentPosition;

		return bound;
	}


}
