/*
 * Simulates one vehicle wheel and drives the car's root Rigidbody with it. Each physics step,
 * FixedUpdate reads the WheelCollider's ground contact, works out suspension compression, slip
 * ratio and slip angle, turns them into tire forces with Pacejka-style curves, and applies forces
 * and torques to the body. Awake links the car's Rigidbody, controller and WheelCollider and
 * builds the camber and caliper child transforms. It then calls SetSuspension, which derives
 * static load, spring force and a 100-entry table of peak-slip values over the load range;
 * UpdateMaxSlips interpolates that table by the current normal force. The collider's own friction
 * curves are zeroed, so tire grip comes from CombinedForce. Three nested serializable classes
 * compute hub positions for basic, MacPherson and double-wishbone geometry.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Expects a WheelCollider on the same object (one is added if missing), a Rigidbody and an
/// IRDSCarControllInput on the root, and assigned TireModel and CaliperModel objects. Awake
/// reparents both models.
/// </summary>
public class IRDSWheel : MonoBehaviour
{
	/// <summary>
	/// Old makes CalcLateralForce use its first branch and makes FixedUpdate take camber from
	/// CurrentCamberAngle. Every other value measures camber from the ground normal and uses the
	/// second lateral-force branch.
	/// </summary>
	public SuspensionType suspensionType;
	//WHEEL TRANSFORM
	private Transform wheelT;
	//DRAW DEBUG RAYS
	public bool DebugDraw;
	//WHEEL SETTINGS
	public bool isPoweredWheel, realTireMode;
	//WHEEL POSITION NAME
	public string WheelPosition;
	//TOE ANGLE
	public float ToeAngle;
	//RADIUS
	public float Radius = 0.34f;
	/// <summary>
	/// Radius minus the current surface's sink factor. SuspensionForce resets it on every grounded
	/// step, and the next step's compression formula reads it.
	/// </summary>
	private float tempRadius;
	//SUSPENSION TRAVEL IN METERS
	public float SuspensionTravel = 0.2f;
	//DAMPING RATIO
	public float DampingRatio = 0.7f;
	//SUSPENSION DAMPING
	private float suspensionDamping = 5000f;
	//INERTIA
	public float Inertia = 2.2f;
	//EXTRA INERTIA
	public float ExtraInertia;
	//MAX STEERING ANGLE
	public float MaxSteeringAngle = 28f;
	//CURRENT STEERING ANGLE
	public float CurrentSteeringAngle;
	//STEER LOCK MULTIPLIER FOR THE INNER WHEEL
	public float SteerLockMultiplier = 1.5f;
	//ACCUMULATED STEER
	public float AccumulatedSteer;
	//STEER ROTATION
	private Quaternion steerRotation = Quaternion.identity;
	//CAMBER ANGLE
	public float CurrentCamberAngle;
	//BASE CAMBER ANGLE IN PLAY MODE
	private float _camberAngle;
	//CAMBER ANGLE USED FOR THE TIRE FORCES
	private float calcCamberAngle;
	//CAMBER CHANGE WHEN STEERING
	public float camberSteeringFactor = 0.25f;
	//MAX CAMBER ANGLE
	public float maxCamberAngle = 25.0f;
	//BRAKES TORQUE
	public float BrakeFrictionTorque = 4000;
	//BRAKE INPUT
	public float BrakeFactor;
	//HAND BRAKES TORQUE
	public float HandBrakeFrictionTorque = 10;
	//HAND BRAKE INPUT
	public float HandBrakeFactor;
	//FRICTION TORQUE
	public float FrictionTorque = 10;
	//SEND THIS HIT
	WheelHit hit;
	//RAYCAST HIT
	public RaycastHit hit1;
	//TIRE AND CALIPER MODELS
	public GameObject TireModel, CaliperModel;
	//CALIPER PARENT ROTATION
	public Vector3 tireAngles = Vector3.zero;

	//WHEEL MASS FRACTION
	public float MassFraction = 0.25f;
	//SPRING FORCE RATIO
	public float SpringForceRatio = 2f;

	//PACEJKA LATERAL COEFFICIENTS
	public float[] TireACoefficients = new float[15] {1.799f, 0.0f, 1688f, 4140f, 6.026f, 0.0000f, -0.3589f, 1, 0.0000f,
		-0.006111f, -0.03244f, 0f, 0f, 0f, 0f};
	//PACEJKA LONGITUDINAL COEFFICIENTS
	public float[] TireBCoefficients = new float[14] {1.65f, 0.0f, 1688f, 0.0f, 229f, 0.0f, 0.0f, 0.0f, -10f,
		0.0f, 0.0f, 0f, 0f, 0f};
	//SELF ALIGNING TORQUE COEFFICIENTS
	public float[] cCoefficients;
	//UNUSED COEFFICIENT
	public float UnusedCoefficient;

	//WHEEL COMPRESION
	public float Compression;
	//WHEEL COMPRESION RATIO
	public float compresionRatio;
	//OVERTRAVEL COMPRESSION RATIO
	private float overtravelCompresion;
	//SUSPENSION OFFSET FORCE
	public float SuspensionOffsetForce;
	//TYRE TEMP
	public float TyreTemp;
	//TYRE WEAR
	private float tyreWear = 100f;
	//TYRE WEAR ENABLED
	public bool WearEnabled;
	//ACCUMULATED WEAR
	public float AccumulatedWear;
	//TYRE HARDNESS
	public float TyreHardness = 10000f;
	//ORIGINAL B COEFFICIENT 2
	public float InitialBStiffness;
	//ORIGINAL A COEFFICIENT 2
	public float originala2;
	//TYRE WARM FOR B2 COEF
	private float tyreWarmb2;
	//TYRE WARM FOR A2 COEF
	private float tyreWarma2;

	//GRIP
	public float Grip = 1.0f;
	//STATIC WHEEL LOAD
	private float staticLoad;
	//NORMAL FORCE
	private float normalForce;
	//WHEEL SUSPENSION FORCE
	private Vector3 suspensionForce;
	//ROAD FORCE
	private Vector3 roadForce;
	//ROAD FORCE TORQUE
	public float roadforce;
	//WHEELIE TORQUE MULTIPLIER
	public float wheelieMultiplier;
	//GROUND NORMAL
	private Vector3 normalVec;
	//WHEEL UP VECTOR
	private Vector3 wheelUp;
	//VELOCITY AT POINT
	public Vector3 WheelVelocity;
	//WHEEL LOCAL VELOCITY
	private Vector3 localVel;
	//WHEEL SLIP VELOCITY
	private Vector3 localVelocity;
	//SLIP VELOCITY MAGNITUDE
	public float SlipVelocity;
	//ANGULAR VELOCITY
	public float AngularVelocity;
	//ACCUMULATED ROTATION
	public float AccumulatedRotation;
	//FORCE DERIVATIVES
	public float LateralForceDerivative;
	/// <summary>
	/// Written as a side effect of every CalcLongitudinalForce call: force at staticLoad with zero
	/// shape terms, divided by 1.3 times staticLoad. It is independent of the load argument of that
	/// call.
	/// </summary>
	public float LongitudinalForceDerivative;
	//SMOOTHED FORCES
	public float LateralForceAccum;
	/// <summary>
	/// Longitudinal and lateral components of the last combined force, low-passed at a rate of 5
	/// per second. They are zeroed whenever the wheel leaves the ground.
	/// </summary>
	public float LongitudinalForceAccum;

	//WHEEL CONT MATERIAL BUMP FACTOR
	public float materialBumpFactor;
	//WHEEL CONT SINK FACTOR
	public float materialSinkFactor;
	//WHEEL CONT FRICTION
	public float materialFriction = 1f;
	//ROLLING FRICTION DRAG
	public float rollingFriction;
	//MATERIAL SLIP OFFSET
	public float MaterialSlipOffset;
	//STATIC FRICTION ON SLOPES
	public float staticFrictionCoefficient = 1f;
	//CURRENT AND LAST MATERIALS
	public PhysicMaterial currentMaterial;
	/// <summary>
	/// Surface seen on the previous lookup. The material tables are searched again only when the
	/// surface changes or this is null.
	/// </summary>
	public PhysicMaterial lastMaterial;

	//LAST MATERIAL
	public int materialIndex = -1;
	//SKIDMARKS MANAGER
	public IRDSSkidmarks skidmarks;

	//CAR CONTROLLER
	private IRDSCarControllInput m_carCtrl;
	//CAR MAIN RIGIDBODY
	Rigidbody rigidbody;
	//WHEEL COLLIDER
	private WheelCollider wheelCollider;
	//CAMBER TRANSFORM
	private Transform camberTransform;
	//WHEEL LOCAL POSITION
	public Vector3 wheelLocalPosition;
	//WHEEL IS LEFT WHEEL?
	public bool isLeft;
	//WHEEL IS FRONT WHEEL?
	public bool isFront;
	//TORQUE DISTRIBUTION
	private float torqueDist;

	//TYRE HANDLE MODE
	public int tyreMode;

	//SLIP ANGLE
	public float CurrentSlipAngle;
	//SLIP RATIO
	public float CurrentSlipRatio;
	//MAX SLIP RATIO AND ANGLE
	public float MaxSlipRatio;
	/// <summary>
	/// Peak-slip values for the current load, rewritten each grounded step by UpdateMaxSlips and
	/// then scaled by tyre wear. CombinedForce divides by both, so they must be nonzero while the
	/// wheel is grounded.
	/// </summary>
	public float MaxSlipAngle;
	/// <summary>
	/// Limits on normalized slip (slip divided by its peak value) in CombinedForce. At 1.5, a wheel
	/// slipping three times past its peak is evaluated as if at 1.5 times the peak.
	/// </summary>
	public float slipRatioClamp = 1.5f;
	public float slipAngleClamp = 1.5f;
	/// <summary>
	/// Scale factors applied to the lateral (FY) and longitudinal (FX) Pacejka results before they
	/// are combined.
	/// </summary>
	public float multiplierFY = 1f;
	public float multiplierFX = 1f;

	//spring damper
	public bool oldSuspension = true;
	/// <summary>
	/// Used only when oldSuspension is false. SuspensionForce then builds its own spring and damper
	/// from these values and ignores the collider's spring. Rebound damps extension and bounce
	/// damps compression; the factor pairs are SmoothStep end points.
	/// </summary>
	public float newSuspensionRebound = 4000,
		newSuspensionBounce = 2500,
		newSuspensionSpring = 50000,
		newSuspensionSpringFactorMin = 0.1f,
		newSuspensionSpringFactorMax = 0.2f,
		newSuspensionDampFactorMin = 0.1f,
		newSuspensionDampFactorMax = 0.2f;

	//WHEEL HITCH
	public WheelHit GetHit()
	{
		return hit;
	}

	//WHEEL RAYCAST HITCH
	public RaycastHit GetRayHit()
	{
		return hit1;
	}

	//WHEEL TRANSFORM
	public Transform GetIRDSWheelTransform()
	{
		return wheelT;
	}

	//WHEEL TRANSFORM
	public Transform GetCamberTransform()
	{
		return camberTransform;
	}

	//WHEEL MODEL GETTER
	public GameObject GetTireModel()
	{
		return TireModel;
	}

	//WHEEL MODEL GETTER
	public GameObject GetCaliperModel()
	{
		return CaliperModel;
	}

	//WHEEL MODEL SETTER
	public void SetTireModel(GameObject Model)
	{
		TireModel = Model;
	}


	//WHEEL MODEL SETTER
	public void SetCaliperModel(GameObject Model)
	{
		CaliperModel = Model;
	}

	//TYRE TEMP GETTER
	public float GetTyreTemp()
	{
		return TyreTemp;
	}

	//TYRE WEAR GETTER
	public float GetTyreWear()
	{
		return tyreWear;
	}

	//TYRE WEAR ENABLED GETTER
	public bool GetWear()
	{
		return WearEnabled;
	}

	//TYRE WEAR ENABLER SETTER
	public void SetWear(bool Wear)
	{

		WearEnabled = Wear;
	}

	//TYRE HARDNESS GETTER
	public float GetTyreHardness()
	{
		return TyreHardness;
	}

	//TYRE HARDNESS SETTER
	public void SetTyreHardness(float hardness)
	{
		TyreHardness = hardness;
	}

	//WHEEL NORMAL FORCE GETTER
	public float GetNormalForce()
	{
		return normalForce;
	}

	//WHEEL LOCAL VELOCITY
	public Vector3 GetLocalVelo()
	{
		return localVelocity;
	}

	//WHEEL POSITION
	public string GetWheelPosition()
	{
		return WheelPosition;
	}

	//WHEEL GRIP
	public float GetGrip()
	{
		return Grip;
	}

	//WHEEL GRIP
	public void SetGrip(float Value)
	{
		Grip = Value;
	}

	//TIRE b COEFFICIENTS GETTER
	public float[] GetBCoefficients()
	{
		return TireBCoefficients;
	}

	//TIRE a COEFFICIENTS GETTER
	public float[] GetACoefficients()
	{
		return TireACoefficients;
	}

	//TIRE c COEFFICIENTS GETTER
	public float[] GetCCoefficients()
	{
		return cCoefficients;
	}

	//TIRE b COEFFICIENTS SETTER
	public void SetBCoefficients(float[] coef)
	{
		// Grows the array to 13 entries if it is shorter. Inputs with fewer than 13 entries are
		// ignored. During play, coef[2] becomes the new baseline stiffness for tyre warming and
		// wear, and Start is rerun before the values are copied.
		if (TireBCoefficients.Length < 13)
			TireBCoefficients = new float[13];
		if (Application.isPlaying && coef.Length >= 13)
		{
			InitialBStiffness = coef[2];
			Start();
		}

		if (coef.Length >= 13)
			Array.Copy(coef, TireBCoefficients, coef.Length);
	}

	//WHEEL a COEFFICIENTS SETTER
	public void SetACoefficients(float[] coef)
	{
		// Same pattern as SetBCoefficients, but with 15 entries; coef[2] becomes the lateral
		// baseline originala2.
		if (TireACoefficients.Length < 15)
			TireACoefficients = new float[15];
		if (Application.isPlaying && coef.Length >= 15)
		{
			originala2 = coef[2];
			Start();
		}

		if (coef.Length >= 15)
			Array.Copy(coef, TireACoefficients, coef.Length);
	}

	//WHEEL c COEFFICIENTS SETTER
	public void SetCCoefficients(float[] coef)
	{
		// Inputs shorter than 18 entries are ignored, because CalcMz reads indices 0 to 17.
		if (coef.Length >= 18)
			Array.Copy(coef, cCoefficients, coef.Length);
	}

	//WHEEL RADIUS GETTER
	public float GetRadius()
	{
		return Radius;
	}

	//WHEEL RADIUS SETTER
	public void SetRadius(float Value)
	{
		Radius = Value;
		// During play the collider radius changes immediately. In edit mode only the field
		// changes, and SetSuspension applies it when Awake runs.
		if (Application.isPlaying)
			wheelCollider.radius = Radius;
	}

	//WHEEL SUSPENSION TRAVEL GETTER
	public float GetSuspensionTravel()
	{
		return SuspensionTravel;
	}

	//WHEEL SUSPENSION TRAVEL SETTER
	public void SetSuspensionTravel(float Value)
	{
		SuspensionTravel = Value;
		if (Application.isPlaying)
			wheelCollider.suspensionDistance = SuspensionTravel;
	}

	//WHEEL DAMPING RATIO
	public float GetDampingRatio()
	{
		return DampingRatio;
	}

	//WHEEL DAMPING RATIO SETTER
	public void SetDampingRatio(float Value)
	{
		DampingRatio = Value;
		// During play, SetSuspension recomputes damping from maxForce and also rebuilds the
		// 100-entry slip table, so this call is not cheap.
		if (Application.isPlaying)
			SetSuspension();

	}

	//WHEEL INERTIA
	public float GetInertia()
	{
		return Inertia;
	}

	//WHEEL INERTIA SETTER
	public void SetInertia(float Value)
	{
		Inertia = Value;
	}

	//WHEEL TOE ANGLE
	public float GetToeAngle()
	{
		return ToeAngle;
	}

	//WHEEL TOE ANGLE SETTER
	public void SetToeAngle(float Value)
	{
		ToeAngle = Value;
	}

	//WHEEL CAMBER ANGLE
	public float GetCamberAngle()
	{
		// During play CurrentCamberAngle is overwritten each step by the steering-dependent camber
		// in RoadForce, so the stable base value _camberAngle is returned instead.
		if (Application.isPlaying)
			return _camberAngle;
		else
			return CurrentCamberAngle;
	}

	//WHEEL CURENT CAMBER ANGLE
	public float GetCurrentCamberAngle()
	{
		return CurrentCamberAngle;
	}

	//WHEEL CAMBER ANGLE SETTER
	public void SetCamberAngle(float Value)
	{
		// Setting both values keeps the base camber and the currently shown camber in step until
		// RoadForce next adjusts CurrentCamberAngle.
		if (Application.isPlaying)
		{
			_camberAngle = Value;
			CurrentCamberAngle = _camberAngle;
		}
		else
			CurrentCamberAngle = Value;
	}

	//WHEEL BRAKE TORQUE
	public float GetBrakeFrictionTorque()
	{
		return BrakeFrictionTorque;
	}

	//WHEEL BRAKE TORQUE SETTER
	public void SetBrakeFrictionTorque(float Value)
	{
		BrakeFrictionTorque = Value;
	}

	//WHEEL HAND BRAKE TORQUE
	public float GetHandBrakeFrictionTorque()
	{
		return HandBrakeFrictionTorque;
	}

	//WHEEL HAND BRAKE TORQUE SETTER
	public void SetHandBrakeFrictionTorque(float Value)
	{
		HandBrakeFrictionTorque = Value;
	}

	//WHEEL FRICTION TORQUE
	public float GetFrictionTorque()
	{
		return FrictionTorque;
	}

	//WHEEL FRICTION TORQUE SETTER
	public void SetFrictionTorque(float Value)
	{
		FrictionTorque = Value;
	}

	//WHEEL MAX STEERING ANGLE
	public float GetMaxSteeringAngle()
	{
		// During play MaxSteeringAngle is rewritten each step by RoadForce (multiplied by
		// SteerLockMultiplier for the inner wheel), so the base lock lives in
		// CurrentSteeringAngle. The getter and setter target that field during play.
		if (Application.isPlaying)
			return CurrentSteeringAngle;
		else
			return MaxSteeringAngle;
	}

	//WHEEL MAX STEERING ANGLE SETTER
	public void SetMaxSteeringAngle(float Value)
	{
		if (Application.isPlaying)
			CurrentSteeringAngle = Value;
		else
			MaxSteeringAngle = Value;
	}

	//WHEEL MASS FRACTION
	public float GetMassFraction()
	{
		return MassFraction;
	}

	//WHEEL MASS FRACTION SETTER
	public void SetMassFraction(float Value)
	{
		MassFraction = Value;
		if (Application.isPlaying)
			SetSuspension();
	}

	//WHEEL ANGULAR VELOCITY GETTER
	public float GetAngularVelocity()
	{
		return AngularVelocity;
	}

	//WHEEL SLIP GETTER
	public float GetSlipRatio()
	{
		return CurrentSlipRatio;
	}

	//WHEEL SLIP ANGLE
	public float GetSlipAngle()
	{
		return CurrentSlipAngle;
	}

	//WHEEL SLIP VELOCITY MAGNITUD
	public float GetSlipVelo()
	{
		return SlipVelocity;
	}

	//WHEEL COMPRESION
	public float GetCompression()
	{
		return Compression;
	}

	//WHEEL VELOCITY
	public Vector3 GetWheelVelo()
	{
		return WheelVelocity;
	}

	//WHEEL SPRING FORCE
	public float GetSpringForceRatio()
	{
		return SpringForceRatio;
	}

	//WHEEL SPRING FORCE SETTER
	public void SetSpringForceRatio(float Value)
	{
		SpringForceRatio = Value;
		if (Application.isPlaying)
			SetSuspension();
	}

	//WHEEL ON GROUND
	public bool GetOnGround()
	{
		// Relies on FixedUpdate zeroing Compression when there is no ground hit. A wheel whose
		// contact leaves it at or beyond full extension is also clamped to 0 and reads as off the
		// ground.
		if (Compression != 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Longitudinal force for a reference load of 2500 N.
	/// </summary>
	/// <param name="slip">Slip.</param>
	public float CalcLongitudinalForce(float slip)
	{
		// Evaluates the curve at a fixed 2500 N load, independent of the wheel's current load.
		return CalcLongitudinalForce(2500f, slip);
	}

	/// <summary>
	/// Load is turned into kilonewtons and capped at 20, so 2500 N becomes 2.5 and 25000 N becomes
	/// 20. Slip is multiplied by 100, so a slip ratio of 0.1 enters the formula as 10.
	/// </summary>
	float CalcLongitudinalForce(float Fz, float slip)
	{
		Fz *= 0.001f;
		if (Fz > 20)
			Fz = 20;

		slip *= 100.0f;

		// Dx scales linearly with materialFriction, so a surface with dynamic friction 0.5 halves
		// the whole curve.
		var Cx = TireBCoefficients[1] * Fz + TireBCoefficients[2];
		var Dx = Cx * Fz * materialFriction;
		var Ex = (TireBCoefficients[3] * Fz + TireBCoefficients[4]) * Mathf.Exp(-TireBCoefficients[5] * Fz) / (TireBCoefficients[0] * Cx);
		// Sh is the shifted slip. With the default array, indices 9 and 10 are zero, so zero slip
		// gives Sh = 0 and zero force.
		var Sh = slip + TireBCoefficients[9] * Fz + TireBCoefficients[10];
		var Kx = (TireBCoefficients[6] * Fz * Fz + TireBCoefficients[7] * Fz + TireBCoefficients[8]);

		//Store for the combined pass:
		var Fz2 = staticLoad * 0.001f;
		// Example: 1200 kg, MassFraction 0.25, gravity 9.81 gives staticLoad 2943 N and Fz2 =
		// 2.943. With the defaults this is 1688 × 2.943 / (2943 × 1.3) ≈ 1.30.
		LongitudinalForceDerivative = (TireBCoefficients[1] * Fz2 + TireBCoefficients[2]) * Fz2 * materialFriction;
		LongitudinalForceDerivative /= staticLoad * 1.3f;

		var Ft = Dx * Mathf.Sin(TireBCoefficients[0] * Mathf.Atan(Sh * Ex + Kx * (Mathf.Atan(Sh * Ex) - Sh * Ex)));

		return Ft;
	}

	/// <summary>
	/// Lateral force for a reference load of 2500 N.
	/// </summary>
	/// <returns>The lateral force.</returns>
	/// <param name="slipAngle">Slip angle.</param>
	public float CalcLateralForce(float slipAngle, float camber)
	{
		return CalcLateralForce(2500f, slipAngle, camber);
	}

	/// <summary>
	/// Shared by both public entry points and by the peak-slip search. Load is in kilonewtons
	/// (capped at 20) and the slip angle is converted from radians to degrees. Both branches also
	/// store LateralForceDerivative from staticLoad as a side effect.
	/// </summary>
	float CalcLateralForce(float Fz, float slipAngle, float camber)
	{
		Fz *= 0.001f;
		if (Fz > 20)
			Fz = 20;

		slipAngle *= Mathf.Rad2Deg;

		float Fz2 = Fz * Fz;
		float B, C, D, E, Sh, Sv, Fy;

		if (suspensionType == SuspensionType.Old)
		{
			B = TireACoefficients[0];
			C = (TireACoefficients[1] * Fz2 + TireACoefficients[2] * Fz) * materialFriction;
			// D falls linearly with the magnitude of camber through coefficient 5. With the
			// default array that coefficient is zero, so camber has no effect here.
			D = TireACoefficients[3] * Mathf.Sin(2 * Mathf.Atan(Fz / TireACoefficients[4])) * (1 - TireACoefficients[5] * Mathf.Abs(camber));
			E = D / (B * C);
			Sh = TireACoefficients[6] * Fz + TireACoefficients[7];
			Sv = 0.0f;
			// The camber term fades in with rim speed: the clamp is 0 when the wheel is not
			// spinning and reaches 1 once |AngularVelocity × Radius| is 0.01 m/s. This branch uses
			// only the magnitude of camber.
			var Bca = -TireACoefficients[11] * Fz * Mathf.Abs(camber * Mathf.Clamp(Mathf.Abs(AngularVelocity * Radius) * 100, 0.0f, 1.0f)) + TireACoefficients[12] * Fz + TireACoefficients[13];
			var Sha = slipAngle + Sv;
			var BPacejka = E * Sha;
			Fy = C * Mathf.Sin(B * Mathf.Atan(BPacejka - Sh * (BPacejka - Mathf.Atan(BPacejka)))) + Bca;

			//Store for the combined pass:
			var Fz2Store = staticLoad * 0.001f;
			LateralForceDerivative = (TireACoefficients[1] * Fz2Store + TireACoefficients[2]) * Fz2Store * materialFriction;
			LateralForceDerivative /= staticLoad * 1.3f;

			return Fy;
		}
		else
		{
			B = TireACoefficients[0];
			// Example with the default array at 2500 N: Fz = 2.5, so C = 1688 × 2.5 = 4220 times
			// materialFriction.
			C = (TireACoefficients[1] * Fz2 + TireACoefficients[2] * Fz) * materialFriction;
			D = TireACoefficients[3] * Mathf.Sin(2 * Mathf.Atan(Fz / TireACoefficients[4])) * (1 - TireACoefficients[5] * Mathf.Abs(camber));
			E = D / (B * C);
			Sh = TireACoefficients[6] * Fz + TireACoefficients[7];
			// Unlike the Old branch, camber here shifts the slip angle through Sv and adds a
			// signed force through Fya, so positive and negative camber push in opposite
			// directions.
			Sv = TireACoefficients[8] * camber + TireACoefficients[9] * Fz + TireACoefficients[10];

			float Fya = (TireACoefficients[11] * Fz * (camber * Mathf.Clamp(Mathf.Abs(AngularVelocity * Radius) * 100, 0.0f, 1.0f)) + TireACoefficients[12]) * Fz + TireACoefficients[13];

			float Sha = slipAngle + Sv; //Shift due to camber:
			float BPacejka = E * Sha;
			Fy = C * Mathf.Sin(B * Mathf.Atan(BPacejka - Sh * (BPacejka - Mathf.Atan(BPacejka)))) + Fya;

			//Store for the combined pass:
			var Fz2Store = staticLoad * 0.001f;
			LateralForceDerivative = (TireACoefficients[1] * Fz2Store + TireACoefficients[2]) * Fz2Store * materialFriction;
			LateralForceDerivative /= staticLoad * 1.3f;
			return Fy;
		}

	}

	//Calculates the longitudinal force scaled by the current max slip ratio:
	float CalcLongitudinalForceUnit(float Fz, float slip)
	{
		// CombinedForce passes normalized slip, where 1 means the peak. Multiplying by
		// MaxSlipRatio turns it back into a real slip ratio before the curve is evaluated.
		return CalcLongitudinalForce(Fz, slip * MaxSlipRatio);
	}

	//Calculates the lateral force scaled by the current max slip angle:
	float CalcLateralForceUnit(float Fz, float slipAngle)
	{
		// Uses calcCamberAngle, the camber FixedUpdate chose for this step, rather than the
		// inspector camber.
		return CalcLateralForce(Fz, slipAngle * MaxSlipAngle, calcCamberAngle);
	}



	//Main formula for combined forces. Forces are calculated with the magic formula and then applied for slip angle and slip ratio:
	Vector3 CombinedForce(float Fz, float slip, float slipAngle)
	{
		// Normalizing by the peak slips lets slip ratio and slip angle share one scale. For
		// example, slip 0.05 with MaxSlipRatio 0.1 gives 0.5.
		float slipRatioClamped = Mathf.Clamp(slip / MaxSlipRatio, -slipRatioClamp, slipRatioClamp);
		float slipAngleClamped = Mathf.Clamp(slipAngle / MaxSlipAngle, -slipAngleClamp, slipAngleClamp);

		// Example: normalized slip ratio 0.6 and normalized slip angle 0.8 give a resultant of
		// 1.0. Each curve is evaluated at that resultant and then scaled by its own share: 0.8 for
		// lateral and 0.6 for longitudinal.
		float resultantSlip = Mathf.Sqrt((slipRatioClamped * slipRatioClamped) + (slipAngleClamped * slipAngleClamped));

		float resultantSlipRatio = Mathf.Clamp(resultantSlip, 0.0f, slipRatioClamp);
		float resultantSlipAngle = Mathf.Clamp(resultantSlip, 0.0f, slipAngleClamp);

		// When there is no slip at all the method returns zero and leaves the smoothed force
		// fields unchanged.
		if (resultantSlip > float.Epsilon)
		{
			//Pacejka magic formula to get the longitudinal and lateral forces (f stands for force):
			Vector2 fPacejka = new Vector2(
				slipAngleClamped / resultantSlipAngle * multiplierFY * CalcLateralForceUnit(Fz, resultantSlipAngle),
				slipRatioClamped / resultantSlipRatio * multiplierFX * CalcLongitudinalForceUnit(Fz, resultantSlipRatio));

			// dir points against the contact-patch slip velocity, so the tire force opposes
			// sliding.
			Vector3 dir = -localVelocity.normalized;

			Vector3 forceVect = Vector3.zero;

			// Awake sets tyreMode to 0, so mode 0 is used unless something changes it later. Mode
			// 0 puts the full combined magnitude along dir. Mode 1 keeps each component's own
			// magnitude and takes only its sign from dir. Any other value yields a zero vector.
			switch (tyreMode)
			{
				case 0:
					forceVect = fPacejka.magnitude * dir;
					break;
				case 1:
					forceVect = new Vector3(Mathf.Abs(fPacejka.x) * Mathf.Sign(dir.x), 0f, Mathf.Abs(fPacejka.y) * Mathf.Sign(dir.z));
					break;
			}
			// If any input produced NaN, no force is applied this step and the smoothed fields are
			// left as they were.
			if (float.IsNaN(forceVect.x) || float.IsNaN(forceVect.z))
				return Vector3.zero;


			// Exponential smoothing: with deltaTime 0.02, each step moves the stored value 10 % of
			// the way toward the new force.
			LongitudinalForceAccum += (forceVect.z - LongitudinalForceAccum) * Time.deltaTime * 5.0f;
			LateralForceAccum += (forceVect.x - LateralForceAccum) * Time.deltaTime * 5.0f;
			return forceVect;
		}
		else
		{
			return Vector3.zero;
		}
	}

	//TIRE MAX SLIP HANDLER/CALLER
	void InitSlipMaxima()
	{
		// Builds 100 samples at loads maxForce/100, 2 × maxForce/100, …, maxForce. With maxForce
		// 5000 the loads are 50, 100, …, 5000 N. Each sample runs two step-by-step peak searches,
		// so the table must be rebuilt whenever maxForce changes.
		slipR = new float[100];
		slipA = new float[100];
		var loadStep = maxForce / 100;
		var load = 0.0f;

		for (var i = 0; i < 100; i++)
		{
			load += loadStep;
			Vector2 maxSlips = CalcMaxLongitudinalLateralSlips(load);
			slipR[i] = maxSlips.y;
			slipA[i] = maxSlips.x;
		}
	}

	//WHEEL COORDINATE POINTS FOR SUSPENSION
	[SerializeField]
	public IRDSBasicSuspension basicSuspension = new IRDSBasicSuspension();
	[SerializeField]
	public IRDSMacPhersonSuspension macPhersonSuspension = new IRDSMacPhersonSuspension();
	[SerializeField]
	public IRDSWishboneSuspension wishBoneSuspension = new IRDSWishboneSuspension();

	public enum SuspensionType
	{
		Old,
		Basic,
		MacPherson,
		Double_Whishbone
	}


	/// <summary>
	/// A wheel on a rigid arm swinging about one pivot. Init must run before GetWheelPosition,
	/// because the pivot, arm and radius exist only after Init.
	/// </summary>
	[Serializable]
	public class IRDSBasicSuspension
	{
		//INITIAL SUSPENSION UP POINT HINGE POINT
		public Vector3 hinge_anchor;
		//INITIAL SUSPENSION DOWN POINTHINGE POINT
		public Vector3 wheel_hub;

		//ARM TO HINGE POINT
		Vector3 hinge_arm;
		//HINGE RADIUS
		float hinge_radius;
		//UP HINGE POINT
		Vector3 hinge_pivot;

		//LOCAL ROTATION TO ROTATE WHEEL
		public Vector3 GetWheelPosition(float displacement_fraction, float suspensionTravel)
		{

			// Raising the arm's free end and then rescaling it to the fixed radius keeps the hub
			// on a circle around the pivot. Example: arm (-0.5,0,0), fraction 1, travel 0.2 gives
			// (-0.5,0.2,0), rescaled to about (-0.464,0.186,0).
			var point = hinge_arm + Vector3.up * displacement_fraction * suspensionTravel;
			point = point.normalized * hinge_radius;
			return hinge_pivot + point;
		}

		//INIT FUNCTION
		public void Init(Vector3 localPos)
		{
			// hinge_arm and hinge_radius come from the authored points, before the pivot is moved.
			hinge_pivot = hinge_anchor;
			hinge_arm = wheel_hub - hinge_pivot;

			hinge_radius = hinge_arm.magnitude;

			// Shifts the pivot so that, at rest, pivot + arm lands on localPos. Example: anchor
			// (0,0.3,0), hub (0,0,0), localPos (0.8,0.2,1.2) gives pivot (0.8,0.5,1.2), and
			// GetWheelPosition(0, …) returns localPos.
			hinge_pivot += localPos - wheel_hub;
		}
	}

	/// <summary>
	/// Lower arm pivoting at hinge with its outer point at end, and a strut from end up to top.
	/// Init must run first. rotaxis is carried between calls, so each call rotates about the axis
	/// left by the previous call or by Init.
	/// </summary>
	[Serializable]
	public class IRDSMacPhersonSuspension
	{
		//INITIAL SUSPENSION UP POINT
		public Vector3 top;
		//INITIAL SUSPENSION DOWN POINT
		public Vector3 end;
		//INITIAL SUSPENSION HINGE POINT
		public Vector3 hinge;
		//BRAKE CALIPER ROTATION FOR MAC PHERSON
		public Quaternion mountrot;

		Vector3 hinge_end;
		Vector3 end_top;
		Vector3 rotaxis;
		Vector3 localwheelpos;
		float hinge_end_magnitude;

		//WHEEL TEMP END POSITION
		public Vector3 tempEnd;

		//GET WHEEL LOCAL POSITIO
		public Vector3 GetWheelPosition(float displacement_fraction, float suspensionTravel, Vector3 wheelLocalPosition, bool isLeft)
		{
			// y is the vertical distance the arm's outer point must travel, measured from the
			// wheel's resting height relative to the hinge.
			var move = displacement_fraction * suspensionTravel;


			var y = move - (wheelLocalPosition.y - hinge.y);


			// Isosceles law of cosines: with arm length 0.4 and y = 0.1, acos(0.31/0.32) ≈ 0.25
			// rad. If |y| is more than twice the arm length, the argument leaves [-1,1] and acos
			// returns NaN, which the next line turns into 0.
			float alpha = angle_from_sides(hinge_end_magnitude, hinge_end_magnitude, y) * Mathf.Sign(y);

			if (float.IsNaN(alpha))
				alpha = 0;
			// Swings the authored end point about the hinge by the opposite angle. This position
			// is used to find the strut tilt, while the wheel is rotated by +alpha.
			tempEnd = RotatePointAroundPivot(end, hinge, rotaxis * -alpha * Mathf.Rad2Deg);

			hinge_end = tempEnd - hinge;

			// Updates the rotation axis for the next call from the new arm direction and the
			// original end-to-top vector.
			rotaxis = Vector3.Cross(-hinge_end, end_top).normalized;

			var strut = top - tempEnd;
			// Tilt of the strut in the local X-Y plane, in degrees: atan2(x, y) is 0 for a
			// vertical strut.
			float angle = Mathf.Atan2(strut.x, strut.y) * Mathf.Rad2Deg;

			localwheelpos = RotatePointAroundPivot(wheelLocalPosition, hinge, rotaxis * alpha * Mathf.Rad2Deg);
			// Height is overwritten by the linear travel: fraction 1 gives 0 and fraction 0 gives
			// -suspensionTravel. The arc only supplies the sideways offset.
			localwheelpos.y = (displacement_fraction - 1) * suspensionTravel;

			// The tilt sign is mirrored for left wheels so that calipers on both sides lean the
			// same way relative to the car.
			mountrot = Quaternion.AngleAxis(angle * (isLeft ? -1 : 1), rotaxis);

			return localwheelpos;
		}

		public void Init()
		{
			// Caches the arm, the strut vector and the arm length that GetWheelPosition depends
			// on. Must run after the public points are set.
			tempEnd = end;
			hinge_end = end - hinge;
			end_top = top - end;
			hinge_end_magnitude = hinge_end.magnitude;
			rotaxis = Vector3.Cross(-hinge_end, end_top).normalized;
		}

	}

	/// <summary>
	/// Upper and lower arms (chassis points *_ch0, hub points *_hub) rotate about a shared axis
	/// axiswd. Init must run first.
	/// </summary>
	[Serializable]
	public class IRDSWishboneSuspension
	{
		//BRAKE CALIPER ROTATION FOR DOUBLE WHISHBONE
		public Quaternion mountrot;

		//INITIAL SUSPENSION UP POINT
		public Vector3 up_ch0;
		//INITIAL UP SUSPENSIONS HUB POINT
		public Vector3 up_hub;

		//INITIAL SUSPENSION DOWN POINT
		public Vector3 lo_ch0;
		//INITIAL DOWN SUSPENSIONS HUB POINT
		public Vector3 lo_hub;

		Vector3 rel_uc_uh, rel_lc_lh, rel_lh_uh;
		float rel_uc_uh_magnitude, rel_lc_lh_magnitude;
		Vector3 localwheelpos, axiswd;
		public Vector3 rot_lo_hub, rot_up_hub;

		public Vector3 GetWheelPosition(float displacement_fraction, Vector3 wheelLocalPosition, float suspensionTravel, bool isLeft)
		{
			var move = displacement_fraction * suspensionTravel;


			// Both arms use the same vertical offset, measured from the lower chassis point's
			// height. Each arm's angle comes from its own length.
			var y = move - (wheelLocalPosition.y - lo_ch0.y);

			float alpha_up = angle_from_sides(rel_uc_uh_magnitude, rel_uc_uh_magnitude, y) * Mathf.Sign(y);
			float alpha_dn = angle_from_sides(rel_lc_lh_magnitude, rel_lc_lh_magnitude, y) * Mathf.Sign(y);

			if (float.IsNaN(alpha_up))
				alpha_up = 0;
			if (float.IsNaN(alpha_dn))
				alpha_dn = 0;
			// The hub points are rotated by the negative angles. The hub line between them gives
			// the caliper tilt, while the wheel position uses +alpha_dn below.
			rot_lo_hub = RotatePointAroundPivot(lo_hub, lo_ch0, axiswd * -alpha_dn * Mathf.Rad2Deg);
			rot_up_hub = RotatePointAroundPivot(up_hub, up_ch0, axiswd * -alpha_up * Mathf.Rad2Deg);

			var hubvec = rot_up_hub - rot_lo_hub;

			float angle = Mathf.Atan2(hubvec.x, hubvec.y) * Mathf.Rad2Deg;

			localwheelpos = RotatePointAroundPivot(wheelLocalPosition, lo_ch0, axiswd * alpha_dn * Mathf.Rad2Deg);
			// As in the MacPherson case, height comes from linear travel and only the sideways
			// offset follows the lower-arm arc.
			localwheelpos.y = (displacement_fraction - 1) * suspensionTravel;

			mountrot = Quaternion.AngleAxis(angle * (isLeft ? -1 : 1), axiswd);

			return localwheelpos;
		}

		private enum pointType
		{
			UPPER_CHASSIS,
			LOWER_CHASSIS,
			UPPER_HUB,
			LOWER_HUB
		}

		public void Init()
		{

			// Arm vectors and lengths stay fixed. axiswd is perpendicular to both the lower arm
			// and the line between the hub points.
			rel_lc_lh = lo_hub - lo_ch0;
			rel_lc_lh_magnitude = rel_lc_lh.magnitude;
			rel_uc_uh = up_hub - up_ch0;
			rel_uc_uh_magnitude = rel_uc_uh.magnitude;
			rel_lh_uh = up_hub - lo_hub;

			// Scaling by 100 does not change the direction. It only lengthens a short cross
			// product before normalizing, since Unity's normalized returns zero for very short
			// vectors.
			axiswd = (Vector3.Cross(-rel_lc_lh, rel_lh_uh) * 100f).normalized;
		}
	}

	//MAX SPRING FORCE
	private float maxForce = 5000f;
	//MAX SLIP NORMALIZED
	private float maxSlipLower, maxAngleLower;

	//MAX PACEJKA SLIP RATIO
	private float[] slipR;
	//MAX PACEJKA SLIP ANGLE
	private float[] slipA;

	//INIT VALUES ON PLAY MODE
	void Awake()
	{
		// Mode 0 is always the starting mode, whatever was serialized.
		tyreMode = 0;

		// This Application.unityVersion check matches the one in SetSuspension, which chooses
		// different spring and damper scaling for the collider spring.
		if (Application.unityVersion.StartsWith("5"))
		{
			oldSuspension = true;
		}

		// The basic geometry is anchored to the wheel's starting local position. The other two
		// store only their authored points.
		basicSuspension.Init(transform.localPosition);
		macPhersonSuspension.Init();
		wishBoneSuspension.Init();

		// A wheel with no parent never uses tyre wear.
		if (transform.parent == null)
		{
			WearEnabled = false;
		}

		wheelLocalPosition = transform.localPosition;
		// Only the exact codes FL, FR, RL and RR set side and axle. Any other string leaves the
		// serialized isLeft and isFront values, which decide steering direction and camber sign.
		switch (WheelPosition)
		{
			case "FL":
				isLeft = true;
				isFront = true;
				break;
			case "FR":
				isLeft = false;
				isFront = true;
				break;
			case "RL":
				isLeft = true;
				isFront = false;
				break;
			case "RR":
				isLeft = false;
				isFront = false;
				break;
		}
		//MINIMUM INERTIA
		Inertia = Mathf.Clamp(Inertia, 2.2f, float.MaxValue);

		//GET DEFAULT Mz Coef IF NOTHING SPECIFIED
		if (cCoefficients.Length < 18)
			GetCCoefficientsDefault();

		// The tire model is moved under a new child so that camber can tilt the tire without
		// rotating the wheel transform, which defines the force axes.
		camberTransform = new GameObject().transform;
		camberTransform.name = "CamberTransform";
		camberTransform.parent = transform;
		camberTransform.localScale = Vector3.one;
		camberTransform.localPosition = Vector3.zero;
		camberTransform.localEulerAngles = Vector3.zero;
		TireModel.transform.parent = camberTransform;

		GameObject caliperFlat;

		// Creates a separate caliper parent, turned by tireAngles, so the caliper does not inherit
		// the tire's camber tilt.
		caliperFlat = new GameObject();
		caliperFlat.transform.parent = transform;
		caliperFlat.transform.localScale = Vector3.one;
		caliperFlat.transform.localPosition = Vector3.zero;
		caliperFlat.transform.localEulerAngles = tireAngles;
		caliperFlat.name = "CaliperParent";

		CaliperModel.transform.parent = caliperFlat.transform;

		// Baseline stiffness entries used by tyre warming and wear. The setters refresh them when
		// new arrays arrive during play.
		InitialBStiffness = TireBCoefficients[2];
		originala2 = TireACoefficients[2];

		wheelT = transform;

		var rootT = transform.root;

		if (rootT != null)
		{
			rigidbody = rootT.GetComponent<Rigidbody>();
		}

		// RoadForce and FixedUpdate use m_carCtrl without null checks, so the root must carry
		// IRDSCarControllInput. torqueDist is the height of its centre of mass in wheel space,
		// clamped to 0.05–1, so a centre of mass below the wheel gives 0.05.
		m_carCtrl = rootT.GetComponent<IRDSCarControllInput>();
		torqueDist = Mathf.Clamp(transform.InverseTransformPoint(m_carCtrl.centerOfMassTransform.transform.position).y, 0.05f, 1.0f);

		wheelCollider = this.gameObject.GetComponent<WheelCollider>();

		if (wheelCollider == null)
		{
			wheelCollider = this.gameObject.AddComponent<WheelCollider>();
		}

		// From here on, CurrentSteeringAngle holds the base lock and MaxSteeringAngle is rewritten
		// by RoadForce.
		CurrentSteeringAngle = MaxSteeringAngle;

		_camberAngle = CurrentCamberAngle;

		// Must come after rigidbody and wheelCollider are assigned, because SetSuspension reads
		// both.
		SetSuspension();

		// Inertia is replaced whenever it is below Radius/0.095. With the default radius 0.34 the
		// threshold is about 3.58, so the default 2.2 becomes 0.34 × 2.8 / 0.34 = 2.8.
		Inertia = Radius / Inertia / 0.095f > 1 ? Radius * 2.8f / 0.34f : Inertia;
		tempRadius = Radius;

		// One physics step with wear off fills MaxSlipRatio and MaxSlipAngle. Both stiffnesses and
		// peak slips are then lowered by 10 % to start the tyre cold. tyreWarmb2 and tyreWarma2
		// store the removed amounts, which heat restores later.
		if (WearEnabled)
		{
			WearEnabled = false;
			FixedUpdate();
			WearEnabled = true;

			TireBCoefficients[2] -= InitialBStiffness * 0.1f;
			TireACoefficients[2] -= originala2 * 0.1f;

			tyreWarmb2 = InitialBStiffness - TireBCoefficients[2];

			maxSlipLower = MaxSlipRatio;
			maxAngleLower = MaxSlipAngle;

			MaxSlipAngle -= maxAngleLower * 0.1f;
			MaxSlipRatio -= maxSlipLower * 0.1f;

			tyreWarma2 = originala2 - TireACoefficients[2];
		}
	}

	//FORCE OR UPDATE SUSPENSION
	public void SetSuspension()
	{
		//ARE WE MISSING RIGIDBODY?
		if (rigidbody == null)
		{
			// Lets the method work when called before Awake has linked the body.
			var rootT = transform.root;
			if (rootT != null)
			{
				rigidbody = rootT.GetComponent<Rigidbody>();
			}
		}
		//INITIAL SPRING AND WHEEL CONTROLLER SETUP
		staticLoad = rigidbody.mass * MassFraction * -Physics.gravity.y;
		maxForce = staticLoad * SpringForceRatio;
		suspensionDamping = maxForce * DampingRatio;

		wheelCollider.radius = Radius;

		// Both friction curves are zeroed, so the collider produces no tire grip and all traction
		// comes from RoadForce. The struct is copied, changed and then assigned to both
		// directions.
		var newSideFriction = wheelCollider.forwardFriction;
		newSideFriction.stiffness = 0;
		newSideFriction.asymptoteSlip = 0;
		newSideFriction.asymptoteValue = 0;
		newSideFriction.extremumSlip = 0;
		newSideFriction.extremumValue = 0;
		wheelCollider.forwardFriction = newSideFriction;
		wheelCollider.sidewaysFriction = newSideFriction;

		wheelCollider.suspensionDistance = SuspensionTravel;


		// With oldSuspension set, the collider's spring holds the car up and SuspensionForce adds
		// only SuspensionOffsetForce. Otherwise the collider spring is zeroed and SuspensionForce
		// supplies the full spring and damper force.
		if (oldSuspension)
		{
			var spring = wheelCollider.suspensionSpring;
			if (Application.unityVersion.StartsWith("5"))
			{
				spring.damper = suspensionDamping;
				spring.spring = maxForce * 10;
			}
			else
			{
				spring.damper = suspensionDamping / 10f;
				spring.spring = maxForce;
			}
			spring.targetPosition = 0;
			wheelCollider.suspensionSpring = spring;
		}
		else
		{
			var spring = wheelCollider.suspensionSpring;
			spring.damper = 0;
			spring.spring = 0;
			spring.targetPosition = 0;
			wheelCollider.suspensionSpring = spring;
		}

		//INIT SLIPS
		InitSlipMaxima();
	}

	//START FUNCTION
	void Start()
	{
		wheelCollider.motorTorque = 1.0f;
		// Skidmarks come from the controller's visuals when available. Otherwise the parent must
		// hold IRDSCarVisuals. Start also runs whenever the A or B coefficient setters receive
		// arrays during play.
		if (m_carCtrl != null && m_carCtrl.GetCarVisuals() != null && m_carCtrl.GetCarVisuals().GetSkidmarks() != null)
		{
			skidmarks = m_carCtrl.GetCarVisuals().GetSkidmarks();
		}
		else
		{
			skidmarks = transform.parent.GetComponent<IRDSCarVisuals>().GetSkidmarks();
		}
	}

	//SUSPENSION FORCE
	Vector3 SuspensionForce(float tempSuspensionT)
	{
		if (!oldSuspension)
		{
			// Compressing (positive rate) uses bounce and extending uses rebound.
			float damper = newSuspensionBounce;
			if (compresionRatio < 0)
				damper = newSuspensionRebound;

			float compressionSpeed = Mathf.Abs(compresionRatio);
			// SmoothStep clamps its input, so damping runs from the max factor at rest to the min
			// factor at compression speeds of 1 or more. The spring factor rises from min at full
			// extension to max at full compression.
			float dampFactor = Mathf.SmoothStep(newSuspensionDampFactorMax, newSuspensionDampFactorMin, compressionSpeed);
			float travel = Compression * tempSuspensionT;
			float springFactor = Mathf.SmoothStep(newSuspensionSpringFactorMin, newSuspensionSpringFactorMax, Compression);
			// Example: compression 0.5, travel 0.2, compression rate 0.5. Travel is 0.1 and both
			// factors are 0.15. The spring gives 0.1 × 0.15 × 50000 = 750 N and the damper -187.5
			// N, so normalForce is 937.5 N.
			float springForce = travel * springFactor * newSuspensionSpring;
			float damperForce = dampFactor * damper * -compresionRatio;

			tempRadius = Radius - materialSinkFactor;

			// normalForce, which feeds tire load, is floored at 0. The returned force uses the
			// unclamped sum plus SuspensionOffsetForce, directed along wheelUp.
			normalForce = springForce - damperForce;
			if (normalForce < 0)
				normalForce = 0;

			return (springForce - damperForce + SuspensionOffsetForce) * wheelUp;
		}

		// Lerp clamps its factor, so the jitter amplitude grows to materialBumpFactor at 10 m/s
		// forward and is zero when rolling backward. It is capped at the travel.
		float bump = Mathf.Clamp(Mathf.Lerp(0, materialBumpFactor, localVel.z / 10f), 0, tempSuspensionT);
		tempRadius = Radius - materialSinkFactor;

		var spring = wheelCollider.suspensionSpring;
		// A random spring target in [-bump, bump], clamped to 0–1, shakes the collider's rest
		// point on rough surfaces. Negative draws become 0.
		spring.targetPosition = Mathf.Clamp01(UnityEngine.Random.Range(-bump, bump));
		wheelCollider.suspensionSpring = spring;

		if (wheelCollider.radius != tempRadius)
			wheelCollider.radius = tempRadius;

		// On this path the collider's spring carries the load, so only the offset is added.
		return SuspensionOffsetForce * wheelUp;
	}

	//SLIP RATIO
	float SlipRatio(float radius, float wMagnitud)
	{
		// The fade speed adapts to the physics rate: with fixedDeltaTime 0.02 the ratio reaches
		// full strength at 8 m/s, and with 0.01 at 4 m/s. Below that the ratio is scaled down
		// toward zero.
		float fullSlipSpeed = 8f;
		float forwardSpeed = Mathf.Abs(localVel.z);
		if (forwardSpeed == 0)
			return 0;

		float fade = Mathf.Clamp01(forwardSpeed / (fullSlipSpeed / (0.02f / Time.fixedDeltaTime)));
		float magnitude = Mathf.Max(wMagnitud, float.Epsilon);
		float slipVelocity = localVelocity.z;
		// Divides contact slip along the wheel by the point speed that the caller passes in.
		// Example: slip -1 m/s at 20 m/s gives 0.05.
		float ratio = -slipVelocity / magnitude;
		return ratio * fade;
	}

	//SLIP ANGLE
	float SlipAngle(float wMagnitud)
	{
		float fullSlipSpeed = 2f;
		// The fade is squared on the angle, so at half the fade speed the angle is cut to a
		// quarter.
		float fade = Mathf.Clamp01(wMagnitud / (fullSlipSpeed / (0.02f / Time.fixedDeltaTime)));
		float forward = localVelocity.z - AngularVelocity * Radius;
		// Substituting epsilon avoids a division by zero when forward motion exactly matches wheel
		// spin.
		if (forward == 0)
			forward = float.Epsilon;

		float angle = Mathf.Atan(localVelocity.x / forward) * fade * fade;
		return angle;
	}

	//ROAD FORCE
	Vector3 RoadForce(Vector3 worldPosition, float radius)
	{
		// Advances the wheel's spin by one step and returns the tire force in wheel-local axes (x
		// lateral, z longitudinal). Along the way it updates steering, camber, slip ratio, slip
		// angle and SlipVelocity.
		WheelVelocity = rigidbody.GetPointVelocity(worldPosition);
		var velPointMagnitud = WheelVelocity.magnitude;
		var inertia_ = Inertia + ExtraInertia;

		var frictionTorque = FrictionTorque;
		// On surfaces with rolling resistance, friction torque blends from FrictionTorque toward
		// rollingFriction × normalForce as car speed rises. The full blend is reached at
		// GetCarSpeed() = 15.
		if (rollingFriction != 0)
			frictionTorque = Mathf.Lerp(FrictionTorque, rollingFriction * normalForce, m_carCtrl.GetCarSpeed() / 15f);

		var brakeTorque = BrakeFrictionTorque;
		var handBrakeTorque = HandBrakeFrictionTorque;
		// At 3 m/s or less both brake torques are doubled, so the wheel locks more readily near a
		// stop.
		if (velPointMagnitud <= 3)
		{
			brakeTorque *= 2.0f;
			handBrakeTorque *= 2.0f;
		}

		var frTorque = (brakeTorque * BrakeFactor) +//SERVICE BRAKE
					   (handBrakeTorque * HandBrakeFactor) + //HAND BRAKE
					   frictionTorque;

		// Spin speed that friction and brakes can remove this step. Example: 4000 brake + 10
		// friction, dt 0.02, inertia 2.8 gives about 28.6 rad/s.
		var angAccel = frTorque * Time.deltaTime / inertia_;

		// The left wheel adds ToeAngle / MaxSteeringAngle to AccumulatedSteer each step and the
		// right wheel subtracts it. A negative value on the left (positive on the right) marks the
		// inner wheel, whose lock is multiplied by SteerLockMultiplier.
		if (isLeft && MaxSteeringAngle != 0.0f)
		{
			AccumulatedSteer += ToeAngle / MaxSteeringAngle;
			if (AccumulatedSteer < 0)
			{
				MaxSteeringAngle = CurrentSteeringAngle * SteerLockMultiplier;
				// Steering shifts camber. Example: base -2°, AccumulatedSteer -0.5, factor 0.25
				// gives -2 + 5.5 × 0.5 × 0.25 = -1.3125°.
				CurrentCamberAngle = _camberAngle + ((Mathf.Abs(_camberAngle) + 3.5f) * -AccumulatedSteer * camberSteeringFactor);
			}
			else
			{
				MaxSteeringAngle = CurrentSteeringAngle;
				if (AccumulatedSteer > 0)
				{
					CurrentCamberAngle = _camberAngle + ((Mathf.Abs(_camberAngle) + 3.5f) * -AccumulatedSteer * camberSteeringFactor);
				}
				else
				{
					CurrentCamberAngle = _camberAngle;
				}
			}
		}
		if (!isLeft && MaxSteeringAngle != 0.0f)
		{
			AccumulatedSteer -= ToeAngle / MaxSteeringAngle;
			if (AccumulatedSteer > 0)
			{
				MaxSteeringAngle = CurrentSteeringAngle * SteerLockMultiplier;
				CurrentCamberAngle = _camberAngle + ((Mathf.Abs(_camberAngle) + 3.5f) * AccumulatedSteer * camberSteeringFactor);
			}
			else
			{
				MaxSteeringAngle = CurrentSteeringAngle;
				if (AccumulatedSteer < 0)
				{
					CurrentCamberAngle = _camberAngle + ((Mathf.Abs(_camberAngle) + 3.5f) * AccumulatedSteer * camberSteeringFactor);
				}
				else
				{
					CurrentCamberAngle = _camberAngle;
				}
			}
		}

		// Steering angle in degrees, for example 28 × 0.5 = 14°.
		var tempSteer = MaxSteeringAngle * AccumulatedSteer;

		steerRotation = Quaternion.Euler(0.0f, tempSteer, 0.0f);
		localVel = wheelT.InverseTransformDirection(WheelVelocity);

		var drive = false;

		bool noBraking = (BrakeFactor == 0 || BrakeFrictionTorque == 0) && (HandBrakeFactor == 0 || HandBrakeFrictionTorque == 0);

		// && binds before ||. The wheel rolls freely when it is not braking and either it is
		// unpowered, or there is no throttle input and the point speed is under 11 m/s.
		if (m_carCtrl.inputTorque == 0 && velPointMagnitud < 11 && noBraking || (!isPoweredWheel && noBraking))
		{
			drive = true;
			// Averaging spin with the ground-rolling speed pulls the wheel toward pure rolling.
			// Example: ω = 10 and v/r = 30 give 20.
			AngularVelocity = (AngularVelocity + localVel.z / radius) / 2.0f;

			// Friction and brake torque cannot reverse the spin; they stop at zero.
			if (Mathf.Abs(AngularVelocity) > angAccel)
			{
				AngularVelocity -= angAccel * Mathf.Sign(AngularVelocity);
			}
			else
			{
				AngularVelocity = 0;
			}
		}

		//CALCULATE VELOCITY AND AXIS
		localVelocity = steerRotation * -Vector3.forward * AngularVelocity * radius + localVel;

		// Below 1 m/s with no throttle input, slip is faded. At 0.5 m/s it is multiplied by 0.1 so
		// the car can settle.
		if (velPointMagnitud < 1.0f && m_carCtrl.inputTorque == 0.0f)
		{
			localVelocity *= velPointMagnitud / 5.0f;
		}
		//CALCULATE SLIP RATIO
		var lastSlipRatio = CurrentSlipRatio;
		var lastSA = CurrentSlipAngle;

		CurrentSlipRatio = SlipRatio(radius, velPointMagnitud);
		// Removes 85 % of this step's change at standstill. The share shrinks to almost nothing by
		// 25 m/s forward. Example at rest: a jump from 0 to 0.2 is cut to 0.03.
		var DampSR = ((CurrentSlipRatio - lastSlipRatio) * 0.85f) * Mathf.Lerp(1.0f, 0.001f, localVel.z / 25.0f);
		CurrentSlipRatio -= DampSR;

		//SLIP ANGLE
		CurrentSlipAngle = SlipAngle(velPointMagnitud);
		// Same idea for slip angle, with 95 % damping that fades out over a speed scale of
		// topSpeed/25.
		var DampSA = ((CurrentSlipAngle - lastSA) * 0.95f) * Mathf.Lerp(1.0f, 0.001f, localVel.z / (m_carCtrl.topSpeed / 25.0f));
		CurrentSlipAngle -= DampSA;

		CurrentSlipAngle = Mathf.Clamp(CurrentSlipAngle, -MaxSlipAngle * 1.5f, MaxSlipAngle * 1.5f);

		// In the new-suspension path normalForce is still the value SuspensionForce produced on
		// the previous step, because FixedUpdate calls this method before SuspensionForce.
		var forceFunction = Grip * CombinedForce(normalForce, CurrentSlipRatio, CurrentSlipAngle);

		// Torque impulse of the longitudinal tire force about the axle for this step. Dividing it
		// by inertia gives the spin change.
		roadforce = forceFunction.z * radius * Time.deltaTime;

		// While ABS is active on a driven, non-free-rolling wheel, the road reaction does not
		// change spin.
		if (!m_carCtrl.absTriggered || !drive)
		{
			AngularVelocity += -roadforce / inertia_;
		}

		// Free-rolling wheels already had friction applied above; this applies it to the others.
		if (!drive)
		{
			if (Mathf.Abs(AngularVelocity) > angAccel)
			{
				AngularVelocity -= angAccel * Mathf.Sign(AngularVelocity);
			}
			else
			{
				AngularVelocity = 0;
			}
		}

		SlipVelocity = localVelocity.magnitude;

		return forceFunction;
	}

	//PHYSICS FORCE FUNCTION
	void FixedUpdate()
	{
		// Radius and travel are scaled by the world scale of the transform so that the force
		// geometry matches a scaled car.
		var tempWheelRadius = Radius * wheelT.lossyScale.y;
		var tempSuspensionTravel = SuspensionTravel * wheelT.lossyScale.y;
		var worldPosition = wheelT.position;
		wheelUp = wheelT.up;

		bool grounded = wheelCollider.GetGroundHit(out hit);

		if (grounded)
		{
			if (suspensionType == SuspensionType.Old)
			{
				calcCamberAngle = CurrentCamberAngle;
			}
			else
			{
				// normalVec still holds the previous step's ground normal here, because it is
				// refreshed below. Camber is 90° minus the angle between that normal and the
				// tire's inward axis, mirrored for left wheels. A dot of 0.1 gives about 5.7°.
				var dot = Vector3.Dot(normalVec, -camberTransform.right);

				calcCamberAngle = (isLeft ? -1 : 1) * (90 * Mathf.Deg2Rad - Mathf.Acos(dot)) * Mathf.Rad2Deg;
			}

			var contactPoint = Vector3.zero;
			var lastCompression = Compression;

			// Must run before the rest of the step so that the friction, sink, bump and rolling
			// values match the surface just hit.
			UpdatePhysicsMaterialFactors();

			normalVec = hit.normal;
			contactPoint = hit.point;

			if (oldSuspension)
			{
				normalForce = hit.force;
				// Compression is 1 minus the free travel fraction. Example: hub 0.44 above
				// contact, radius 0.34, travel 0.2 gives 1 - 0.5 = 0.5.
				Compression = 1f - (Vector3.Dot(worldPosition - hit.point, wheelT.up) - tempRadius) / tempSuspensionTravel;
			}
			if (!oldSuspension)
			{
				// The new path adds a small random height jitter, up to a tenth of the surface
				// bump amplitude, before computing compression.
				var bump = Mathf.Clamp(Mathf.SmoothStep(0, materialBumpFactor, localVel.z / 10f), 0, tempSuspensionTravel);
				bump = UnityEngine.Random.Range(-bump, bump) * 0.1f;
				Compression = 1f - (Vector3.Dot(worldPosition - contactPoint, wheelT.up) - tempRadius - bump) / tempSuspensionTravel;
			}

			tempRadius *= wheelT.lossyScale.y;

			// Compression is limited to 0–1. Any excess past full compression is kept in
			// overtravelCompresion.
			if (Compression < 0)
				Compression = 0;
			if (Compression > 1)
			{
				overtravelCompresion = Compression - 1;
				Compression = 1;
			}
			else
			{
				overtravelCompresion = 0;
			}

			// On the very first frame after a level loads, the previous compression is taken as
			// equal, so the rate starts at 0 instead of spiking.
			if (Time.timeSinceLevelLoad == 0)
				lastCompression = Compression;

			// Rate in fractions of travel per second. Going from 0.50 to 0.52 in 0.02 s gives 1.0.
			compresionRatio = (Compression - lastCompression) / Time.deltaTime;

			// Must run before RoadForce, because CombinedForce divides by the peak slips that this
			// sets.
			UpdateMaxSlips();

			//ROAD FORCE
			roadForce = RoadForce(worldPosition, tempWheelRadius);

			//SUSPENSION CALCULATION
			suspensionForce = SuspensionForce(tempSuspensionTravel);

			var finalWorldForce = wheelT.TransformDirection(roadForce);

			if (DebugDraw)
			{
				Debug.DrawRay(wheelT.position, wheelT.TransformDirection(localVelocity), Color.yellow);
				Debug.DrawRay(new Vector3(wheelT.position.x, contactPoint.y, wheelT.position.z), wheelT.right * roadForce.x / 1000f, Color.magenta);
				Debug.DrawRay(new Vector3(wheelT.position.x, contactPoint.y, wheelT.position.z), wheelT.forward * roadForce.z / 1000f, Color.blue);
				Debug.DrawLine(wheelT.position, wheelT.position + (Vector3.up * normalForce / 1000f), Color.red);
				Debug.DrawLine(wheelT.position, wheelT.position + WheelVelocity, Color.cyan);
				Debug.DrawLine(wheelT.position, wheelT.position - (wheelT.up * (SuspensionTravel + Radius)), Color.green);

			}

			// The difference works out to roadForce.x × tempWheelRadius, since torqueDist cancels.
			// For example, 3000 N lateral at 0.34 m gives 1020 N·m about the wheel's forward axis.
			float hubTorque = roadForce.x * torqueDist;
			float contactTorque = roadForce.x * (torqueDist + tempWheelRadius);
			var rollTorque = contactTorque - hubTorque;
			var bodySpeedSqr = rigidbody.velocity.sqrMagnitude;
			// Tire forces and torques are applied while the body moves faster than about 0.45 m/s
			// (speed squared 0.2). They are also applied under throttle input without a
			// TRANSMISSION drive line, or while steered. The wheelie torque is the longitudinal
			// force × Radius × wheelieMultiplier.
			if (bodySpeedSqr > 0.2f ||
				m_carCtrl.inputTorque != 0.0f &&
				(m_carCtrl.GetDrivetrain() == null ||
				m_carCtrl.GetDrivetrain().driveLine != IRDSDrivetrain.DriveLine.TRANSMISSION) ||
				AccumulatedSteer != 0)
			{
				rigidbody.AddForceAtPosition(finalWorldForce, wheelT.position);
				rigidbody.AddTorque(transform.right * -roadForce.z * Radius * wheelieMultiplier);
				rigidbody.AddTorque(wheelT.forward * rollTorque);
			}
			else
			{
				// Otherwise a holding force cancels this wheel's share of the body's momentum in
				// one step. Example: 0.3 m/s, dt 0.02, 300 kg share gives 4500 N against the
				// motion.
				rigidbody.AddForceAtPosition(WheelVelocity.magnitude / Time.deltaTime * MassFraction * rigidbody.mass * -WheelVelocity.normalized, worldPosition);
			}

			// Applied in every grounded step, even when the tire force was replaced by the holding
			// force.
			rigidbody.AddForceAtPosition(suspensionForce, wheelT.position);

			//TYRE TEMPERATURE AND WEAR
			if (currentMaterial && currentMaterial.dynamicFriction == 1f && WearEnabled)
			{
				// Heating runs only on surfaces with dynamic friction exactly 1 and with wear
				// enabled. Example: slip 8 m/s at hardness 10000 adds 2e-6 per step, and
				// temperature is capped at 1.
				TyreTemp = Mathf.Clamp(TyreTemp + Mathf.Abs(SlipVelocity / 4) * (1 / (TyreHardness * 100)), 0.0f, 1.0f);
				// AccumulatedWear follows the warmed stiffness. Once heat has restored it to the
				// baseline, each step removes |slip|/2/hardness (0.0004 at 8 m/s) from both
				// stiffnesses, never below 10 % of the baseline. tyreWear then holds that per-step
				// amount.
				if (AccumulatedWear >= InitialBStiffness)
				{
					tyreWear = Mathf.Abs(SlipVelocity / 2) * (1 / TyreHardness);

					TireBCoefficients[2] = Mathf.Clamp(TireBCoefficients[2] - tyreWear, InitialBStiffness * 0.1f, InitialBStiffness);
					// Peak slips scale with the remaining stiffness ratio. At 1519.2 out of 1688
					// they are at 90 % of the value UpdateMaxSlips set this step.
					MaxSlipRatio = maxSlipLower * TireBCoefficients[2] / InitialBStiffness;

					TireACoefficients[2] = Mathf.Clamp(TireACoefficients[2] - tyreWear, originala2 * 0.1f, originala2);
					MaxSlipAngle = maxAngleLower * TireACoefficients[2] / originala2;
				}

				if (AccumulatedWear < InitialBStiffness)
				{
					// During warming, stiffness is 90 % of the baseline plus temperature times the
					// removed 10 %. With a baseline of 1688 and temperature 0.5 this gives 1603.6.
					TireBCoefficients[2] = (InitialBStiffness * 0.9f) + (TyreTemp * tyreWarmb2);
					AccumulatedWear = TireBCoefficients[2];

					MaxSlipRatio = maxSlipLower * TireBCoefficients[2] / InitialBStiffness;

					TireACoefficients[2] = (originala2 * 0.9f) + (TyreTemp * tyreWarma2);
					MaxSlipAngle = maxAngleLower * TireACoefficients[2] / originala2;
				}


			}

			// Near standstill, a force equal to gravity's pull along the slope is added to hold
			// the car on inclines. On flat ground the cross product is zero, so the force is zero.
			if (bodySpeedSqr <= 0.2f)
			{
				float slopeAngle = Vector3.Angle(normalVec, Vector3.up) * Mathf.Deg2Rad;
				float slopeTan = Mathf.Tan(slopeAngle);
				var wheelWeight = rigidbody.mass * MassFraction * -Physics.gravity.y;


				var vector_x1 = normalVec;
				var vector_y1 = Vector3.Cross(normalVec, Vector3.up);
				// vector_z1 = n cosθ - up, which points downhill in the ground plane. Its negation
				// below pushes uphill with magnitude weight × sinθ. For 2943 N at 10° that is
				// about 511 N.
				var vector_z1 = Vector3.Cross(vector_x1, vector_y1.normalized);

				var up = -vector_z1.normalized.normalized * Mathf.Sin(slopeAngle) * wheelWeight;

				// The full hold, including along the wheel's heading, is kept only when both
				// brakes are applied and MaterialSlipOffset is zero. Otherwise the wheel-forward
				// component is removed, so only sideways sliding is resisted.
				if (bodySpeedSqr > 3 || HandBrakeFactor == 0 || BrakeFactor == 0 || MaterialSlipOffset != 0)
				{
					Vector3 localUp = wheelT.InverseTransformDirection(up);

					localUp.z = 0;

					up = wheelT.TransformDirection(localUp);
				}

				// The default coefficient of 1 holds the car on slopes up to 45°, where tan
				// reaches 1.
				if (staticFrictionCoefficient > slopeTan)
				{
					rigidbody.AddForceAtPosition(up, transform.position);
				}
			}

		}
		else
		{
			// In the air all contact-derived state is cleared, so the next landing starts from
			// zero slip and compression.
			LongitudinalForceAccum = 0;
			LateralForceAccum = 0;
			calcCamberAngle = 0;
			normalForce = 0;
			compresionRatio = 0;
			Compression = 0;
			suspensionForce = Vector3.zero;
			roadForce = Vector3.zero;
			var inertia_ = Inertia + ExtraInertia;

			// Airborne spin-down uses the same brake and friction torques, but without the
			// low-speed doubling.
			var frTorque = (BrakeFrictionTorque * BrakeFactor) +//SERVICE BRAKE
						   (HandBrakeFrictionTorque * HandBrakeFactor) + //HAND BRAKE
						   FrictionTorque;
			var angAccel = frTorque * Time.deltaTime / inertia_;
			if (Mathf.Abs(AngularVelocity) > angAccel)
			{
				AngularVelocity -= angAccel * Mathf.Sign(AngularVelocity);
			}
			else
			{
				AngularVelocity = 0;
			}

			CurrentSlipRatio = 0;
			CurrentSlipAngle = 0;
			SlipVelocity = 0;
		}
		// Total wheel angle in radians, integrated from spin speed.
		AccumulatedRotation += AngularVelocity * Time.deltaTime;
	}

	//UPDATE MATERIAL FACTORS
	void UpdatePhysicsMaterialFactors()
	{

		// The lookup runs only when the surface changes. It checks skidmarks.physicsMaterials
		// first, then the track, grass, sand and grass-sand entries (-1 to -4). -5 means no match:
		// default values apply and lastMaterial is cleared, so the search repeats every step.
		currentMaterial = hit.collider.sharedMaterial;
		if (currentMaterial != null)
		{
			if (skidmarks != null && hit.collider != null)
			{
				if (lastMaterial == null || lastMaterial != null && lastMaterial != currentMaterial)
				{
					materialIndex = -5;

					lastMaterial = currentMaterial;

					for (int i = 0; i < skidmarks.physicsMaterials.Count; i++)
					{

						if (skidmarks.physicsMaterials[i].physicsMaterials == currentMaterial)
						{
							materialIndex = i;
							break;
						}
					}

					// A match in the list keeps the list index and takes its bump, rolling, sink
					// and friction values.
					if (materialIndex != -5)
					{
						materialBumpFactor = skidmarks.physicsMaterials[materialIndex].bumpFactor;
						rollingFriction = skidmarks.physicsMaterials[materialIndex].rollingResistCoef;
						materialSinkFactor = skidmarks.physicsMaterials[materialIndex].sinkFactor;
						materialFriction = skidmarks.physicsMaterials[materialIndex].physicsMaterials.dynamicFriction;
					}
					else
					{
						if (currentMaterial != null)
						{
							// These checks are not exclusive. If one material is assigned to
							// several named entries, the last matching one wins.
							if (currentMaterial == skidmarks.trackPhysicMaterial.physicsMaterials)
							{
								materialIndex = -1;
								materialBumpFactor = skidmarks.trackPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.trackPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.trackPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.trackPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (currentMaterial == skidmarks.grassPhysicMaterial.physicsMaterials)
							{
								materialIndex = -2;
								materialBumpFactor = skidmarks.grassPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.grassPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.grassPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.grassPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (currentMaterial == skidmarks.sandPhysicMaterial.physicsMaterials)
							{
								materialIndex = -3;
								materialBumpFactor = skidmarks.sandPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.sandPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.sandPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.sandPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (currentMaterial == skidmarks.grassSandPhysicMaterial.physicsMaterials)
							{
								materialIndex = -4;
								materialBumpFactor = skidmarks.grassSandPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.grassSandPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.grassSandPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.grassSandPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (materialIndex == -5)
							{
								lastMaterial = null;
								materialBumpFactor = skidmarks.defaulNoPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.defaulNoPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.defaulNoPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.defaulNoPhysicMaterial.noMaterialFriction;
							}


						}
						else
						{
							materialIndex = -5;
							materialBumpFactor = skidmarks.defaulNoPhysicMaterial.bumpFactor;
							rollingFriction = skidmarks.defaulNoPhysicMaterial.rollingResistCoef;
							materialSinkFactor = skidmarks.defaulNoPhysicMaterial.sinkFactor;
							materialFriction = skidmarks.defaulNoPhysicMaterial.noMaterialFriction;
						}

					}
				}
			}
		}
		else
		{
			// A collider without a material uses the skidmarks default entry when skidmarks is
			// available, and neutral values otherwise: friction 1, with no bump, sink or rolling
			// resistance.
			if (currentMaterial == null)
			{
				lastMaterial = null;
				if (skidmarks != null && hit.collider != null)
				{
					materialIndex = -5;
					materialBumpFactor = skidmarks.defaulNoPhysicMaterial.bumpFactor;
					rollingFriction = skidmarks.defaulNoPhysicMaterial.rollingResistCoef;
					materialSinkFactor = skidmarks.defaulNoPhysicMaterial.sinkFactor;
					materialFriction = skidmarks.defaulNoPhysicMaterial.noMaterialFriction;
				}
				else
				{
					materialFriction = 1f;
					materialSinkFactor = 0;
					rollingFriction = 0;
					materialBumpFactor = 0f;
				}
			}
		}

	}


	/// <summary>
	/// Same lookup order as the ground-hit version, but for a raycast hit. An unmatched material
	/// keeps the previous surface's values, and lastMaterial is cleared only when its dynamic
	/// friction is not 1. A missing material gives neutral values without consulting the skidmarks
	/// defaults.
	/// </summary>
	void UpdatePhysicsMaterialFactors(RaycastHit hit)
	{

		currentMaterial = hit.collider.sharedMaterial;
		if (currentMaterial != null)
		{
			if (skidmarks != null && hit.collider != null)
			{
				if (lastMaterial == null || lastMaterial != null && lastMaterial != currentMaterial)
				{
					materialIndex = -5;

					lastMaterial = currentMaterial;

					for (int i = 0; i < skidmarks.physicsMaterials.Count; i++)
					{

						if (skidmarks.physicsMaterials[i].physicsMaterials == currentMaterial)
						{
							materialIndex = i;
							break;
						}
					}

					if (materialIndex != -5)
					{
						materialBumpFactor = skidmarks.physicsMaterials[materialIndex].bumpFactor;
						rollingFriction = skidmarks.physicsMaterials[materialIndex].rollingResistCoef;
						materialSinkFactor = skidmarks.physicsMaterials[materialIndex].sinkFactor;
						materialFriction = skidmarks.physicsMaterials[materialIndex].physicsMaterials.dynamicFriction;
					}
					else
					{
						if (currentMaterial != null)
						{
							if (currentMaterial == skidmarks.trackPhysicMaterial.physicsMaterials)
							{
								materialIndex = -1;
								materialBumpFactor = skidmarks.trackPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.trackPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.trackPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.trackPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (currentMaterial == skidmarks.grassPhysicMaterial.physicsMaterials)
							{
								materialIndex = -2;
								materialBumpFactor = skidmarks.grassPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.grassPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.grassPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.grassPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (currentMaterial == skidmarks.sandPhysicMaterial.physicsMaterials)
							{
								materialIndex = -3;
								materialBumpFactor = skidmarks.sandPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.sandPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.sandPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.sandPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (currentMaterial == skidmarks.grassSandPhysicMaterial.physicsMaterials)
							{
								materialIndex = -4;
								materialBumpFactor = skidmarks.grassSandPhysicMaterial.bumpFactor;
								rollingFriction = skidmarks.grassSandPhysicMaterial.rollingResistCoef;
								materialSinkFactor = skidmarks.grassSandPhysicMaterial.sinkFactor;
								materialFriction = skidmarks.grassSandPhysicMaterial.physicsMaterials.dynamicFriction;
							}

							if (materialIndex == -5 && currentMaterial.dynamicFriction != 1)
							{
								lastMaterial = null;
							}
						}
						else
						{
							materialFriction = 1f;
							materialSinkFactor = 0;
							rollingFriction = 0;
							materialBumpFactor = 0f;
						}
					}
				}
			}
		}
		else
		{
			if (currentMaterial == null)
			{
				materialFriction = 1f;
				materialSinkFactor = 0;
				rollingFriction = 0;
				materialBumpFactor = 0f;
			}
		}

	}

	//SELF ALIGNING TORQUE MZ
	public float CalcMz()
	{
		// Self-aligning torque from cCoefficients, using load in kilonewtons (3000 N becomes 3),
		// slip angle in degrees, and the camber chosen this step. Grounding is read from the
		// collider rather than from Compression. A NaN result returns 0.
		if (wheelCollider.isGrounded)
		{
			var fz = normalForce * 0.001f;
			var alpha = CurrentSlipAngle * Mathf.Rad2Deg;
			var gamma = calcCamberAngle;

			var fzSquared = fz * fz;

			float B = cCoefficients[0];
			// Scaling by Grip makes the torque peak follow the same grip setting as the tire
			// forces.
			float C = (cCoefficients[1] * fzSquared + cCoefficients[2] * fz) * Grip;
			float D = (cCoefficients[7] * fzSquared + cCoefficients[8] * fz + cCoefficients[9]) * (1 - cCoefficients[10] * Mathf.Abs(gamma));
			float E = (cCoefficients[3] * fzSquared + cCoefficients[4] * fz) * (1 - cCoefficients[6] * Mathf.Abs(gamma)) * Mathf.Exp(-cCoefficients[5] * fz) / (B * C);

			float Gky_gamma0 = cCoefficients[11] * gamma + cCoefficients[12] * fz + cCoefficients[13];
			float Gamma = (cCoefficients[14] * fzSquared + cCoefficients[15] * fz) * gamma + cCoefficients[16] * fz + cCoefficients[17];

			// Uses the PseudoAtan approximation instead of Mathf.Atan.
			var temp = C * Mathf.Sin(B * PseudoAtan(E * (1 - D) * (alpha + Gky_gamma0) + D * PseudoAtan(E * (alpha + Gky_gamma0)))) + Gamma;

			if (float.IsNaN(temp))
				return 0;
			else
				return temp * Mathf.Sign(-localVelocity.x);
		}
		else
		{
			return 0;
		}

	}
	float PseudoAtan(float x)
	{
		var absX = Mathf.Abs(x);
		// Odd, zero at zero, and tends to ±π/2 for large |x|, like arctangent. At x = 1 it gives
		// about 0.772, against 0.785 for atan.
		return (x * (1 + 1.1f * absX) / (1 + 2 * (1.6f * absX + 1.1f * x * x) / Mathf.PI));
	}

	//DEFAULT Mz COEFFICIENTS
	void GetCCoefficientsDefault()
	{
		// Provides the 18 entries that Awake and SetCCoefficients require and that CalcMz reads by
		// index.
		cCoefficients = new float[]{2.2000f, -3.9000f, -3.9000f, -1.2600f, -8.2000f, 0.0250f, 0.0000f, 0.0440f, -0.5800f, 0.1800f,
	0.0430f, 0.0480f, -0.0035f, -0.1800f, 0.1400f, -1.0290f, 0.2700f, -1.1000f};
	}


	//CALCULATE MAX SLIPS
	Vector2 CalcMaxLongitudinalLateralSlips(float Fz)
	{
		// Steps slip angle by 0.001 rad up to π/2 and records the last angle before the lateral
		// force stops rising. If no positive peak appears, x stays 0. Camber is taken from
		// CurrentCamberAngle at the time of the call.
		var peakForce = 0.0f;
		Vector2 maxSlips = Vector2.zero;

		var sA = 0.001f;

		float lateralForce;
		while (sA < Mathf.PI / 2)
		{
			lateralForce = CalcLateralForce(Fz, sA, CurrentCamberAngle);
			if (peakForce < lateralForce)
			{
				peakForce = lateralForce;
			}
			else if (peakForce > 0)
			{
				maxSlips.x = sA - 0.001f;
				break;
			}
			sA += 0.001f;
		}
		peakForce = 0.0f;
		var sR = 0.001f;
		// This loop has no upper slip bound. It stops at the first step where the force does not
		// rise, so a curve that starts at or below zero gives a peak slip of 0.
		while (true)
		{
			var longitudinalForce = CalcLongitudinalForce(Fz, sR);
			if (peakForce < longitudinalForce)
			{
				peakForce = longitudinalForce;
			}
			else
			{
				maxSlips.y = sR - 0.001f;
				break;
			}
			sR += 0.001f;
		}
		return maxSlips;
	}


	void UpdateMaxSlips()
	{
		// Maps load onto the table. Example: maxForce 5000, normalForce 2630 gives index 52 and
		// fraction (2630 - 2600) / 50 = 0.6 between entries 52 and 53.
		int loadIndex = (int)(normalForce * slipA.Length / maxForce);

		// Index 0 uses the first entry. Indices above 98 use the last entry, so loads at or above
		// 99 % of maxForce are held at the top sample.
		if (loadIndex == 0)
		{
			MaxSlipRatio = slipR[0];
			MaxSlipAngle = slipA[0];
		}
		else if (loadIndex > slipA.Length - 2)
		{
			MaxSlipRatio = slipR[slipA.Length - 1];
			MaxSlipAngle = slipA[slipA.Length - 1];
		}
		else
		{
			MaxSlipRatio = Mathf.Lerp(slipR[loadIndex], slipR[loadIndex + 1], (normalForce - (loadIndex * maxForce / slipA.Length)) / (((loadIndex + 1) * maxForce / slipA.Length) - (loadIndex * maxForce / slipA.Length)));
			MaxSlipAngle = Mathf.Lerp(slipA[loadIndex], slipA[loadIndex + 1], (normalForce - (loadIndex * maxForce / slipA.Length)) / (((loadIndex + 1) * maxForce / slipA.Length) - (loadIndex * maxForce / slipA.Length)));
		}

		// Records the unworn peaks so that the tyre wear code can scale from them later in the
		// same step.
		maxSlipLower = MaxSlipRatio;
		maxAngleLower = MaxSlipAngle;
	}

	/* angle_from_sides()

    Calculates an angle threshold between two sides with known magnitudes.

    @param a, h, o: the both arms and the opposits distance
    */
	static float angle_from_sides(float a, float h, float o)
	{
		// Law of cosines: the angle opposite side o. Arguments outside [-1,1] yield NaN, which
		// both geometry callers replace with 0.
		return Mathf.Acos((a * a + h * h - o * o) / (2 * a * h));
	}

	/* side_from_angle()

    Calculates the opposite side of both arms.

    @param theta: angle between both arms
    @param a, h: the both arms
    */
	static float side_from_angle(float theta, float a, float h)
	{
		// Law of cosines in reverse: the side opposite the angle between arms a and h.
		return Mathf.Sqrt(a * a + h * h - 2 * a * h * Mathf.Cos(theta));
	}

	/* RotatePointAroundPivot()

    @param point: rotated point
    @param pivot: pivot point
    @param angles: angle rotation given
    */
	static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
	{
		//Get a direction from the pivot to the point
		var dir = point - pivot;
		// Angles are Euler degrees. The offset from the pivot is rotated and then re-attached to
		// the pivot.
		dir = Quaternion.Euler(angles) * dir;
		point = dir + pivot;
		return point;
	}
}
