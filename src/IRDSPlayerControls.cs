/*
 * Turns player input from keyboard keys, Input Manager axes and buttons, or on-screen touch
 * controls and the accelerometer into per-frame driving values for a car. Start caches the sibling
 * components and calls InitializeInputs, which builds the touch-button layout and seeds the
 * low-pass filters. Update then picks one input routine by controlType. Each routine ramps or
 * filters its inputs into the shared InputState struct, copies steer, brake, throttle, handbrake
 * and clutch into the IRDSCarControllInput component, and, depending on the routine, triggers
 * shifts, engine start, nitro or siren there. OnGUI rebuilds the touch-steering sector that
 * CarControllerMobile hit-tests on the next frame, and ClearCurrentMobileInput removes the buttons
 * InitializeInputs made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs as a component on the car object. A Rigidbody and an IRDSCarControllInput on the same
/// GameObject are required, because Start and the input routines use them directly.
/// </summary>
public class IRDSPlayerControls : MonoBehaviour
{
	/// <summary>
	/// Value-type bag of the current control values. InputState is a field, not a property, so
	/// calls such as InputState.Steer(x) change the stored struct in place; going through a
	/// property or a local copy would make the setters change a copy instead.
	/// </summary>
	public struct CarInputState
	{
		private float brake;

		private float throttle;

		/// <summary>
		/// In the analogue routine, holds the remapped throttle axis that throttleAxisInput
		/// follows; in the keyboard and mobile routines, it is ramped up while throttle is held.
		/// </summary>
		private float throttleAxis;

		/// <summary>
		/// Remapped brake axis (0..1) written by the analogue routine unless overrideBrakeAxis is
		/// set.
		/// </summary>
		private float brakeAxis;

		private float clutch;

		/// <summary>
		/// Steering value, -1 at full left and 1 at full right in the ramped paths; the filtered
		/// and accelerometer paths multiply by a sensitivity and do not clamp the result.
		/// </summary>
		private float steer;

		private float handbrake;

		private int reserved;

		private float nitro;

		public float Brake()
		{
			return brake;
		}

		public void Brake(float value)
		{
			brake = value;
		}

		public float Throttle()
		{
			return throttle;
		}

		public void Throttle(float value)
		{
			throttle = value;
		}

		public float ThrottleAxis()
		{
			return throttleAxis;
		}

		public void ThrottleAxis(float value)
		{
			throttleAxis = value;
		}

		public float BrakeAxis()
		{
			return brakeAxis;
		}

		public void BrakeAxis(float value)
		{
			brakeAxis = value;
		}

		public float Clutch()
		{
			return clutch;
		}

		public void Clutch(float value)
		{
			clutch = value;
		}

		public float Steer()
		{
			return steer;
		}

		public void Steer(float value)
		{
			steer = value;
		}

		public float Handbrake()
		{
			return handbrake;
		}

		public void Handbrake(float value)
		{
			handbrake = value;
		}

		public float Nitro()
		{
			return nitro;
		}

		public void Nitro(float value)
		{
			nitro = value;
		}
	}

	/// <summary>
	/// Selects what Update runs. Old_Previus_Version defers to carInput.digitalControl, Analogue
	/// and Keyboard map to the analogue and digital routines, and Mobile maps to the touch routine.
	/// External makes Update zero InputState and write nothing to the car.
	/// </summary>
	public enum ControlType
	{
		Old_Previus_Version,
		Analogue,
		Keyboard,
		Mobile,
		External
	}

	/// <summary>
	/// Steering source for a touch layout. AccelerometerX and AccelerometerY filter that tilt axis,
	/// TouchSteering measures a horizontal drag inside a screen sector, and ButtonsSteering uses
	/// the left and right steering buttons, which are only created in this mode.
	/// </summary>
	public enum MobileType
	{
		AccelerometerX,
		AccelerometerY,
		TouchSteering,
		ButtonsSteering
	}

	/// <summary>
	/// Kind tags kept with each custom button in its parameterType field.
	/// </summary>
	public enum ParameterType
	{
		Float,
		Int,
		String,
		GameObject,
		Vector3,
		Vector2,
		Vector4
	}

	[Serializable]
	public class IRDSMobileControlers
	{
		public string layoutName = "New Layout";

		/// <summary>
		/// When on, InitializeInputs multiplies every button size by the ratio of the real screen
		/// to autoResizeBaseResolution.
		/// </summary>
		public bool autoResize;

		/// <summary>
		/// Reference resolution for autoResize; a 2048x1536 screen against the default 1024x768
		/// gives a factor of (2, 2), doubling every button.
		/// </summary>
		public Vector2 autoResizeBaseResolution = new Vector2(1024f, 768f);

		public MobileType mobileType = MobileType.TouchSteering;

		public Texture2D accelIcon;

		public float accelAlpha = 0.35f;

		public float accelAlphaDown = 0.35f;

		public Vector2 accelPos = Vector2.zero;

		public Vector2 accelSize = new Vector2(50f, 50f);

		public Texture2D brakeIcon;

		public float brakeAlpha = 0.35f;

		public float brakeAlphaDown = 0.35f;

		public Vector2 brakePos = Vector2.zero;

		public Vector2 brakeSize = new Vector2(50f, 50f);

		public Texture2D handBrakeIcon;

		public float handBrakeAlpha = 0.35f;

		public float handBrakeAlphaDown = 0.35f;

		public Vector2 handBrakePos = Vector2.zero;

		public Vector2 handBrakeSize = new Vector2(50f, 50f);

		public Texture2D shiftUpIcon;

		public float shiftUpAlpha = 0.35f;

		public float shiftUpAlphaDown = 0.35f;

		public Vector2 shiftUpPos = Vector2.zero;

		public Vector2 shiftUpSize = new Vector2(50f, 50f);

		public Texture2D shiftDwnIcon;

		public float shiftDownAlpha = 0.35f;

		public float shiftDownAlphaDown = 0.35f;

		public Vector2 shiftDownPos = Vector2.zero;

		public Vector2 shiftDownSize = new Vector2(50f, 50f);

		public Texture2D touchSteering;

		public float touchSteeringAlpha = 0.35f;

		public Vector2 touchSteeringPos = Vector2.zero;

		public Vector2 touchSteeringSize = new Vector2(50f, 50f);

		/// <summary>
		/// Top-left corner of the touch-steering sector as a fraction of screen width and height,
		/// in GUI coordinates (y down); OnGUI multiplies it by the screen size.
		/// </summary>
		public Vector2 touchSteeringSectorPos = Vector2.zero;

		/// <summary>
		/// Sector size as a fraction of the screen; OnGUI multiplies it by Screen.width and
		/// Screen.height and clamps the position so the rect fits.
		/// </summary>
		public Vector2 touchSteeringSectorSize = new Vector2(250f, 250f);

		/// <summary>
		/// Degrees the wheel graphic is rotated at a steer input of 1.
		/// </summary>
		public float touchSteeringMaxAngle = 90f;

		/// <summary>
		/// Horizontal drag in pixels from the first touch point that gives full steer; with 90, a
		/// 45 pixel drag to the right gives 0.5.
		/// </summary>
		public float touchSteeringLength = 90f;

		public Texture2D rbuttonSteering;

		public float rbuttonSteeringAlpha = 0.35f;

		public float rbuttonSteeringAlphaDown = 0.35f;

		public Vector2 rbuttonSteeringPos = Vector2.zero;

		public Vector2 rbuttonSteeringSize = new Vector2(50f, 50f);

		public Texture2D lbuttonSteering;

		public float lbuttonSteeringAlpha = 0.35f;

		public float lbuttonSteeringAlphaDown = 0.35f;

		public Vector2 lbuttonSteeringPos = Vector2.zero;

		public Vector2 lbuttonSteeringSize = new Vector2(50f, 50f);

		/// <summary>
		/// When set, OnGUI draws the touchSteering texture over the whole sector so its placement
		/// can be seen.
		/// </summary>
		public bool testSector;

		public Texture2D clutchIcon;

		public float clutchAlpha = 0.35f;

		public float clutchAlphaDown = 0.35f;

		public Vector2 clutchPos = Vector2.zero;

		public Vector2 clutchSize = new Vector2(50f, 50f);

		public Texture2D nitroIcon;

		public float nitroAlpha = 0.35f;

		public float nitroAlphaDown = 0.35f;

		public Vector2 nitroPos = Vector2.zero;

		public Vector2 nitroSize = new Vector2(50f, 50f);

		/// <summary>
		/// In TouchSteering and ButtonsSteering modes, sends the steer target straight through the
		/// dead-zone remap instead of the time-based steering ramp.
		/// </summary>
		public bool accelerometerSettings;

		/// <summary>
		/// Readings within plus or minus this value steer 0. Larger readings are rescaled so the
		/// edge of the dead zone maps to 0 and 1 stays 1.
		/// </summary>
		public float accelerometerDeadZone = 0.01f;

		/// <summary>
		/// Together with LowPassKernelWidthInSeconds sets LowPassFilterFactor = interval / width,
		/// the fraction the filtered value moves toward each new reading; 1/60 over 1 gives about
		/// 0.0167.
		/// </summary>
		public float AccelerometerUpdateInterval = 1f / 60f;

		public float LowPassKernelWidthInSeconds = 1f;

		/// <summary>
		/// Multiplier on the remapped steer; nothing clamps the product afterwards.
		/// </summary>
		public float steerSensitivity = 1f;

		public Rect rAccel;

		public Rect rBrake;

		public Rect rHandBrake;

		public Rect rShiftUp;

		public Rect rShiftDown;

		/// <summary>
		/// Screen position (pixels, y up) where the current steering drag started; set on the first
		/// frame a touch lands in the sector.
		/// </summary>
		public Vector2 touchSteeringFirstHitPos = -Vector2.one;

		public Rect rTouchStr;

		/// <summary>
		/// Sector rectangle in GUI coordinates, rebuilt in every OnGUI and hit-tested by
		/// CarControllerMobile on the next Update. Until the first OnGUI it is an empty rect, so no
		/// touch steers.
		/// </summary>
		public Rect rTouchStrSector;

		/// <summary>
		/// True while a drag is in progress. It is cleared when no touch is in the sector, which
		/// makes the next touch start a new drag from its own position.
		/// </summary>
		public bool wasLastTouchStr;

		public Rect rRBtnStr;

		public Rect rLBtnStr;

		public Rect rClutch;

		public Rect rNitro;

		[SerializeField]
		public List<IRDSAditionalButtons> customButtons = new List<IRDSAditionalButtons>();

		/// <summary>
		/// Filter state for the accelerometer modes, seeded by InitializeInputs with the current
		/// tilt.
		/// </summary>
		public float LowPassFilterFactor;

		public float lowPassValue;

		/// <summary>
		/// GUITexture objects created at runtime by InitializeInputs. Each stays null when its icon
		/// is not set or the mode does not create that button, and the touch routine checks for
		/// null before hit-testing.
		/// </summary>
		public GUITexture gt_accel;

		public GUITexture gt_brake;

		public GUITexture gt_handBrake;

		public GUITexture gt_shiftUp;

		public GUITexture gt_shiftDwn;

		public GUITexture gt_touchSteering;

		public GUITexture gt_rbuttonSteering;

		public GUITexture gt_lbuttonSteering;

		public GUITexture gt_clutch;

		public GUITexture gt_nitro;
	}

	[Serializable]
	public class IRDSAditionalButtons
	{
		public Texture2D texture;

		public Vector2 size = Vector2.zero;

		public Vector2 position = Vector2.zero;

		public float alpha = 0.35f;

		public float alphaDown = 1f;

		public GameObject targetObject;

		/// <summary>
		/// Method name passed to SendMessage; an empty string turns the call off even when
		/// targetObject is set.
		/// </summary>
		public string targetFunction = "";

		public ParameterType parameterType;

		/// <summary>
		/// Argument for SendMessage when non-null. Unity's serializer does not store plain object
		/// fields, so a value here comes only from code at runtime.
		/// </summary>
		public object paramFunction;

		public GUITexture gt_button;

		/// <summary>
		/// Set true for each frame a touch is on the button, and reset at the start of every mobile
		/// frame.
		/// </summary>
		public bool pressed;
	}

	[Serializable]
	public class IRDSAnalogueRawInputs
	{
		public bool analogRawInputs;

		public float updateInterval = 1f / 60f;

		public float LowPassFilterFactor;

		public float lowPassValue;

		/// <summary>
		/// Must stay below 1, because the remap divides by 1 - deadZone. With 0.01, a filtered 0.5
		/// becomes 0.49 / 0.99 ≈ 0.495.
		/// </summary>
		public float deadZone = 0.01f;

		public float LowPassKernelWidthInSeconds = 1f;

		public float sensitivity = 1f;
	}

	public ControlType controlType;

	/// <summary>
	/// Control state that the routines carry from frame to frame; it reaches the car only when a
	/// routine copies it into carInput at its end.
	/// </summary>
	public CarInputState InputState;

	/// <summary>
	/// Seconds added to SteerReleaseTime per unit of speed. It defaults to 0, so the time to return
	/// toward centre does not depend on speed unless this is set.
	/// </summary>
	public float VeloSteerReleaseTime;

	/// <summary>
	/// Index into mobileControls. The touch code indexes with it whenever the list is non-empty, so
	/// it must be below Count.
	/// </summary>
	public int mobileControlSelected;

	[SerializeField]
	public List<IRDSMobileControlers> mobileControls = new List<IRDSMobileControlers>();

	/// <summary>
	/// Seconds for the throttle, and for the brake when wheelTorqueSum is below 0.2, to ramp from 0
	/// to 1; each held frame adds Time.deltaTime / ThrottleTime.
	/// </summary>
	public float ThrottleTime = 1f;

	/// <summary>
	/// Brake ramp-up time used when drivetrain is missing or its wheelTorqueSum is 0.2 or more; the
	/// default of 10 s is ten times slower than ThrottleTime.
	/// </summary>
	public float ThrottleTimeTraction = 10f;

	/// <summary>
	/// Seconds for throttle, and for brake when wheelTorqueSum is below 0.2, to fall from 1 to 0
	/// once released.
	/// </summary>
	public float ThrottleReleaseTime = 0.5f;

	/// <summary>
	/// Brake release time in the same cases as ThrottleTimeTraction; the default of 0.1 s drops the
	/// brake quickly.
	/// </summary>
	public float ThrottleReleaseTimeTraction = 0.1f;

	public bool SteerCorrectionEnabled = true;

	/// <summary>
	/// Base seconds to steer from centre to full lock. VeloSteerTime adds seconds per unit of body
	/// speed, so at 20 units/s the defaults give 1.2 + 0.1 × 20 = 3.2 s.
	/// </summary>
	public float SteerTime = 1.2f;

	public float VeloSteerTime = 0.1f;

	/// <summary>
	/// Base seconds for the steer to come back when the target is on the other side of centre from
	/// the current steer.
	/// </summary>
	public float SteerReleaseTime = 0.6f;

	/// <summary>
	/// Scales the extra steering speed applied when the steer is moving toward the slip-based
	/// value; see the steering ramp.
	/// </summary>
	public float SteerCorrectionFactor = 4f;

	/// <summary>
	/// Input Manager names read by the analogue routine and InitializeInputs. Input.GetAxis and
	/// Input.GetButton throw for names not defined in the Input Manager, so each name read there
	/// has to exist.
	/// </summary>
	public string steeringAxis = "Horizontal";

	public string steeringButtonLeft = "Horizontal";

	public string steeringButtonRight = "Horizontal";

	public string throttleAxis = "Vertical1";

	public string throttleButton = "Vertical1";

	public string brakeAxis = "Vertical2";

	public string brakeButton = "Vertical2";

	public string shiftUpButton = "ShiftUp";

	public string shiftDownButton = "ShiftDown";

	public string handbrakeButton = "Jump";

	public string clutchAxis = "Clutch";

	public string clutchButton = "Clutch";

	/// <summary>
	/// KeyCodes read by the keyboard routine. leftKey and rightKey also override the steering axis
	/// in the analogue routine, and handbrakeKey works there too.
	/// </summary>
	public KeyCode throttleKey = KeyCode.UpArrow;

	/// <summary>
	/// Second throttle key. Unlike throttleKey, it does not reset a negative ThrottleAxis to 0
	/// before adding to it.
	/// </summary>
	public KeyCode altThrottleKey = KeyCode.LeftShift;

	public KeyCode brakesKey = KeyCode.DownArrow;

	public KeyCode leftKey = KeyCode.LeftArrow;

	public KeyCode rightKey = KeyCode.RightArrow;

	public KeyCode handbrakeKey = KeyCode.Space;

	public KeyCode shiftUpKey = KeyCode.A;

	public KeyCode shiftDownKey = KeyCode.Z;

	public KeyCode clutchKey = KeyCode.S;

	/// <summary>
	/// Seconds for clutchInput to fall from 1 to 0 while the clutch control is held;
	/// clutchReleaseTime is the time it takes to rise back.
	/// </summary>
	public float clutchTime = 1f;

	public float clutchReleaseTime = 0.5f;

	public KeyCode startEngineKey = KeyCode.Q;

	public string startEngineButton = "StartEngine";

	public KeyCode nitroKey = KeyCode.LeftControl;

	public string nitroButton = "Nitro";

	[SerializeField]
	public IRDSAnalogueRawInputs steerRawInput = new IRDSAnalogueRawInputs();

	[SerializeField]
	public IRDSAnalogueRawInputs throttleRawInput = new IRDSAnalogueRawInputs();

	[SerializeField]
	public IRDSAnalogueRawInputs brakeRawInput = new IRDSAnalogueRawInputs();

	[SerializeField]
	public IRDSAnalogueRawInputs clutchRawInput = new IRDSAnalogueRawInputs();

	public KeyCode activateSirenKey = KeyCode.E;

	public string activateSirenButton = "Siren";

	/// <summary>
	/// Button names for direct gear selection when useGearShifter is on. Index 0 selects gear 0,
	/// and index i selects gear i + 1.
	/// </summary>
	public List<string> gearShifterButtons = new List<string>();

	/// <summary>
	/// Seconds for the handbrake to ramp from 0 to 1 while held; handbrakeReleaseTime is the time
	/// to fall back.
	/// </summary>
	public float handbrakeTime = 1f;

	public float handbrakeReleaseTime = 1f;

	/// <summary>
	/// Per-frame touch flags. Each is reset at the start of every CarControllerMobile call and set
	/// by any touch on the matching button.
	/// </summary>
	private bool brake;

	private bool throttle;

	private bool shiftUpTouched;

	/// <summary>
	/// Remembers that a shift button was already held, so one touch shifts only once; cleared when
	/// that button is no longer touched.
	/// </summary>
	private bool wasShiftUpTouched;

	private bool shiftDownTouched;

	private bool wasShiftDownTouched;

	private bool handBrake;

	private bool rSteer;

	private bool lSteer;

	private bool clutchs;

	private bool nitro;

	/// <summary>
	/// Update turns this off whenever carInput.auto3 is set.
	/// </summary>
	public bool useGearShifter;

	/// <summary>
	/// When set, the analogue routine leaves InputState.ThrottleAxis and throttleAxisInput to
	/// outside code, apart from the pit-speed cut and the final clamp.
	/// </summary>
	public bool overrideThrottleAxis;

	/// <summary>
	/// When set, the analogue routine does not update brakeAxisInput, so it keeps its last value.
	/// </summary>
	public bool overrideBrakeAxis;

	/// <summary>
	/// When set, no routine writes carInput.activateNitro.
	/// </summary>
	public bool overrideNitroInput;

	/// <summary>
	/// Set once in Start from whether an enabled IRDSCarControllerAI is on the same object.
	/// </summary>
	public bool isAISystemActive;

	/// <summary>
	/// Ramped clutch control: 1 when released, falling toward 0 while held.
	/// </summary>
	public float clutchInput;

	/// <summary>
	/// Button-driven throttle amount (0..1) that the analogue routine adds to the axis amount;
	/// brakeButtonInput plays the same role for the brake.
	/// </summary>
	private float throttleButtonInput;

	/// <summary>
	/// Axis-driven throttle amount (0..1), either ramped toward the axis or taken from the filtered
	/// raw axis.
	/// </summary>
	private float throttleAxisInput;

	private float brakeButtonInput;

	private float brakeAxisInput;

	private Rigidbody body;

	private IRDSCarControllInput carInput = null;

	private IRDSDrivetrain drivetrain = null;

	private Transform carTransform = null;

	public float GetThrottleTime()
	{
		return ThrottleTime;
	}

	public float GetThrottleTimeTraction()
	{
		return ThrottleTimeTraction;
	}

	public float GetThrottleReleaseTime()
	{
		return ThrottleReleaseTime;
	}

	public float GetThrottleReleaseTimeTraction()
	{
		return ThrottleReleaseTimeTraction;
	}

	public float GetSteerTime()
	{
		return SteerTime;
	}

	public float GetVeloSteerTime()
	{
		return VeloSteerTime;
	}

	public float GetSteerReleaseTime()
	{
		return SteerReleaseTime;
	}

	public float GetVeloSteerReleaseTime()
	{
		return VeloSteerReleaseTime;
	}

	public float GetSteerCorrectionFactor()
	{
		return SteerCorrectionFactor;
	}

	/// <summary>
	/// Plain setters. The zero guard in Start runs only once, so a 0 passed here after Start is
	/// used as given.
	/// </summary>
	public void SetThrottleTime(float Value)
	{
		ThrottleTime = Value;
	}

	public void SetThrottleTimeTraction(float Value)
	{
		ThrottleTimeTraction = Value;
	}

	public void SetThrottleReleaseTime(float Value)
	{
		ThrottleReleaseTime = Value;
	}

	public void SetThrottleReleaseTimeTraction(float Value)
	{
		ThrottleReleaseTimeTraction = Value;
	}

	public void SetSteerTime(float Value)
	{
		SteerTime = Value;
	}

	public void SetVeloSteerTime(float Value)
	{
		VeloSteerTime = Value;
	}

	public void SetSteerReleaseTime(float Value)
	{
		SteerReleaseTime = Value;
	}

	public void SetVeloSteerReleaseTime(float Value)
	{
		VeloSteerReleaseTime = Value;
	}

	public void SetSteerCorrectionFactor(float Value)
	{
		SteerCorrectionFactor = Value;
	}

	/// <summary>
	/// Caches the components before InitializeInputs runs, because that method reads
	/// carInput.carPilot and carInput.digitalControl.
	/// </summary>
	private void Start()
	{
		body = GetComponent<Rigidbody>();
		// Checked only here; enabling or disabling the AI later does not update isAISystemActive.
		IRDSCarControllerAI aiController = GetComponent(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI;
		isAISystemActive = aiController != null && aiController.enabled;
		carInput = gameObject.GetComponent<IRDSCarControllInput>();
		drivetrain = GetComponent(typeof(IRDSDrivetrain)) as IRDSDrivetrain;
		InputState = default(CarInputState);
		carTransform = transform;
		InitializeInputs();
		// Zero durations become float.Epsilon. Each ramp step divides Time.deltaTime by one of
		// these, and with a zero divisor a frame whose deltaTime is 0 would give 0/0 = NaN. With
		// Epsilon, such a frame adds 0, and any other frame overflows to a full step that the
		// clamps cut to 1, so 0 still means an instant change.
		if (handbrakeTime == 0f)
		{
			handbrakeTime = float.Epsilon;
		}
		if (handbrakeReleaseTime == 0f)
		{
			handbrakeReleaseTime = float.Epsilon;
		}
		if (ThrottleTime == 0f)
		{
			ThrottleTime = float.Epsilon;
		}
		if (ThrottleReleaseTime == 0f)
		{
			ThrottleReleaseTime = float.Epsilon;
		}
		if (clutchTime == 0f)
		{
			clutchTime = float.Epsilon;
		}
		if (clutchReleaseTime == 0f)
		{
			clutchReleaseTime = float.Epsilon;
		}
		if (SteerTime == 0f)
		{
			SteerTime = float.Epsilon;
		}
		if (SteerReleaseTime == 0f)
		{
			SteerReleaseTime = float.Epsilon;
		}
	}

	/// <summary>
	/// Removes the on-screen buttons that InitializeInputs created. All of them share the one
	/// MobileControls parent, so destroying the parent of the first created button removes the
	/// whole set; this is why each branch returns right after a single Destroy.
	/// </summary>
	public void ClearCurrentMobileInput()
	{
		// Same preconditions as creation; outside them, no buttons were made.
		if (controlType != ControlType.Mobile || !carInput.carPilot || mobileControls.Count <= 0)
		{
			return;
		}
		if (mobileControls[mobileControlSelected].customButtons.Count > 0)
		{
			for (int i = 0; i < mobileControls[mobileControlSelected].customButtons.Count; i++)
			{
				if (mobileControls[mobileControlSelected].customButtons[i].texture != null)
				{
					// The parent is the MobileControls root, so destroying it removes every
					// sibling button as well.
					UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.parent.gameObject);
					return;
				}
			}
		}
		if (mobileControls[mobileControlSelected].accelIcon != null)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_accel.transform.parent.gameObject);
			return;
		}
		if (mobileControls[mobileControlSelected].brakeIcon != null)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_brake.transform.parent.gameObject);
			return;
		}
		if (mobileControls[mobileControlSelected].clutchIcon != null)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_clutch.transform.parent.gameObject);
			return;
		}
		if (mobileControls[mobileControlSelected].handBrakeIcon != null)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_handBrake.transform.parent.gameObject);
			return;
		}
		// Steering buttons exist only in ButtonsSteering mode, so the mode is checked as well as
		// the icon, mirroring the creation code.
		if (mobileControls[mobileControlSelected].lbuttonSteering != null && mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.parent.gameObject);
			return;
		}
		if (mobileControls[mobileControlSelected].rbuttonSteering != null && mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.parent.gameObject);
			return;
		}
		if (mobileControls[mobileControlSelected].nitroIcon != null)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_nitro.transform.parent.gameObject);
			return;
		}
		if (mobileControls[mobileControlSelected].shiftDwnIcon != null)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_shiftDwn.transform.parent.gameObject);
			return;
		}
		if (mobileControls[mobileControlSelected].shiftUpIcon != null)
		{
			UnityEngine.Object.Destroy(mobileControls[mobileControlSelected].gt_shiftUp.transform.parent.gameObject);
		}
	}

	/// <summary>
	/// Builds the touch layout for the selected mobileControls entry and seeds the low-pass
	/// filters. Start calls it. Calling it again creates another MobileControls root and overwrites
	/// the gt_ references; ClearCurrentMobileInput removes the current one.
	/// </summary>
	public void InitializeInputs()
	{
		if (controlType == ControlType.Mobile && carInput.carPilot)
		{
			// Lets several buttons be held at once, for example throttle and steering.
			Input.multiTouchEnabled = true;
			if (mobileControls.Count > 0)
			{
				// Common parent of every button, so ClearCurrentMobileInput can destroy them all
				// in one call.
				GameObject controlsRoot = new GameObject();
				controlsRoot.name = "MobileControls";
				// A GUITexture with zero x and y scale takes its size in pixels from pixelInset,
				// while its transform position places it in 0..1 viewport space.
				Vector3 buttonScale = new Vector3(0f, 0f, 1f);
				// Scratch position, overwritten for every button.
				Vector2 buttonPos = Vector2.zero;
				Vector2 screenSize = new Vector2(Screen.width, Screen.height);
				// Per-axis ratio of the real screen to the layout's base resolution; 1280x720 over
				// 1024x768 gives (1.25, 0.9375).
				Vector2 resizeFactor = new Vector2(screenSize.x / mobileControls[mobileControlSelected].autoResizeBaseResolution.x, screenSize.y / mobileControls[mobileControlSelected].autoResizeBaseResolution.y);
				if (mobileControls[mobileControlSelected].customButtons.Count > 0)
				{
					for (int i = 0; i < mobileControls[mobileControlSelected].customButtons.Count; i++)
					{
						// Custom buttons without a texture get no GUITexture here and are skipped.
						if (mobileControls[mobileControlSelected].customButtons[i].texture == null)
						{
							continue;
						}
						mobileControls[mobileControlSelected].customButtons[i].gt_button = new GameObject().AddComponent<GUITexture>();
						mobileControls[mobileControlSelected].customButtons[i].gt_button.name = "Custom Button_" + i;
						mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.parent = controlsRoot.transform;
						mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.localScale = buttonScale;
						mobileControls[mobileControlSelected].customButtons[i].gt_button.texture = mobileControls[mobileControlSelected].customButtons[i].texture;
						if (mobileControls[mobileControlSelected].autoResize)
						{
							// Auto-resize scales the pixel size by resizeFactor. The clamp keeps
							// the whole button on screen: a 100 px wide button on a 2048 px screen
							// can sit at x up to 1 - 100/2048 ≈ 0.951.
							mobileControls[mobileControlSelected].customButtons[i].gt_button.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].customButtons[i].size.x * resizeFactor.x, mobileControls[mobileControlSelected].customButtons[i].size.y * resizeFactor.y);
							buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].customButtons[i].position.x, 0f, 1f - mobileControls[mobileControlSelected].customButtons[i].size.x * resizeFactor.x / (float)Screen.width);
							// The layout counts y from the top while viewport y counts from the
							// bottom, hence 1 - position.y. The result is the button's lower edge,
							// clamped so its top stays on screen.
							buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].customButtons[i].position.y, 0f, 1f - mobileControls[mobileControlSelected].customButtons[i].size.y * resizeFactor.y / (float)Screen.height);
						}
						else
						{
							// Without auto-resize, the configured size is used as raw pixels on
							// any screen.
							mobileControls[mobileControlSelected].customButtons[i].gt_button.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].customButtons[i].size.x, mobileControls[mobileControlSelected].customButtons[i].size.y);
							buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].customButtons[i].position.x, 0f, 1f - mobileControls[mobileControlSelected].customButtons[i].size.x / (float)Screen.width);
							buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].customButtons[i].position.y, 0f, 1f - mobileControls[mobileControlSelected].customButtons[i].size.y / (float)Screen.height);
						}
						// x and y are viewport fractions; z only orders the GUITextures among
						// themselves.
						mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
					}
				}
				// Each built-in button below repeats the custom-button steps: create, parent under
				// the root, size, clamp and place.
				if (mobileControls[mobileControlSelected].accelIcon != null)
				{
					mobileControls[mobileControlSelected].gt_accel = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_accel.name = "AccelInput";
					mobileControls[mobileControlSelected].gt_accel.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_accel.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_accel.texture = mobileControls[mobileControlSelected].accelIcon;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_accel.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].accelSize.x * resizeFactor.x, mobileControls[mobileControlSelected].accelSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].accelPos.x, 0f, 1f - mobileControls[mobileControlSelected].accelSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].accelPos.y, 0f, 1f - mobileControls[mobileControlSelected].accelSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_accel.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].accelSize.x, mobileControls[mobileControlSelected].accelSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].accelPos.x, 0f, 1f - mobileControls[mobileControlSelected].accelSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].accelPos.y, 0f, 1f - mobileControls[mobileControlSelected].accelSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_accel.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				if (mobileControls[mobileControlSelected].brakeIcon != null)
				{
					mobileControls[mobileControlSelected].gt_brake = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_brake.name = "BrakeInput";
					mobileControls[mobileControlSelected].gt_brake.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_brake.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_brake.texture = mobileControls[mobileControlSelected].brakeIcon;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_brake.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].brakeSize.x * resizeFactor.x, mobileControls[mobileControlSelected].brakeSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].brakePos.x, 0f, 1f - mobileControls[mobileControlSelected].brakeSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].brakePos.y, 0f, 1f - mobileControls[mobileControlSelected].brakeSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_brake.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].brakeSize.x, mobileControls[mobileControlSelected].brakeSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].brakePos.x, 0f, 1f - mobileControls[mobileControlSelected].brakeSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].brakePos.y, 0f, 1f - mobileControls[mobileControlSelected].brakeSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_brake.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				if (mobileControls[mobileControlSelected].clutchIcon != null)
				{
					mobileControls[mobileControlSelected].gt_clutch = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_clutch.name = "ClutchInput";
					mobileControls[mobileControlSelected].gt_clutch.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_clutch.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_clutch.texture = mobileControls[mobileControlSelected].clutchIcon;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_clutch.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].clutchSize.x * resizeFactor.x, mobileControls[mobileControlSelected].clutchSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].clutchPos.x, 0f, 1f - mobileControls[mobileControlSelected].clutchSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].clutchPos.y, 0f, 1f - mobileControls[mobileControlSelected].clutchSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_clutch.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].clutchSize.x, mobileControls[mobileControlSelected].clutchSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].clutchPos.x, 0f, 1f - mobileControls[mobileControlSelected].clutchSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].clutchPos.y, 0f, 1f - mobileControls[mobileControlSelected].clutchSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_clutch.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				if (mobileControls[mobileControlSelected].handBrakeIcon != null)
				{
					mobileControls[mobileControlSelected].gt_handBrake = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_handBrake.name = "HandBrakeInput";
					mobileControls[mobileControlSelected].gt_handBrake.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_handBrake.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_handBrake.texture = mobileControls[mobileControlSelected].handBrakeIcon;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_handBrake.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].handBrakeSize.x * resizeFactor.x, mobileControls[mobileControlSelected].handBrakeSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].handBrakePos.x, 0f, 1f - mobileControls[mobileControlSelected].handBrakeSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].handBrakePos.y, 0f, 1f - mobileControls[mobileControlSelected].handBrakeSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_handBrake.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].handBrakeSize.x, mobileControls[mobileControlSelected].handBrakeSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].handBrakePos.x, 0f, 1f - mobileControls[mobileControlSelected].handBrakeSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].handBrakePos.y, 0f, 1f - mobileControls[mobileControlSelected].handBrakeSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_handBrake.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				// The left and right steering buttons are made only in ButtonsSteering mode, even
				// when their textures are set.
				if (mobileControls[mobileControlSelected].lbuttonSteering != null && mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering)
				{
					mobileControls[mobileControlSelected].gt_lbuttonSteering = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_lbuttonSteering.name = "SteerLeftInput";
					mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_lbuttonSteering.texture = mobileControls[mobileControlSelected].lbuttonSteering;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_lbuttonSteering.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].lbuttonSteeringSize.x * resizeFactor.x, mobileControls[mobileControlSelected].lbuttonSteeringSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].lbuttonSteeringPos.x, 0f, 1f - mobileControls[mobileControlSelected].lbuttonSteeringSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].lbuttonSteeringPos.y, 0f, 1f - mobileControls[mobileControlSelected].lbuttonSteeringSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_lbuttonSteering.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].lbuttonSteeringSize.x, mobileControls[mobileControlSelected].lbuttonSteeringSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].lbuttonSteeringPos.x, 0f, 1f - mobileControls[mobileControlSelected].lbuttonSteeringSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].lbuttonSteeringPos.y, 0f, 1f - mobileControls[mobileControlSelected].lbuttonSteeringSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				if (mobileControls[mobileControlSelected].rbuttonSteering != null && mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering)
				{
					mobileControls[mobileControlSelected].gt_rbuttonSteering = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_rbuttonSteering.name = "SteerRightInput";
					mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_rbuttonSteering.texture = mobileControls[mobileControlSelected].rbuttonSteering;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_rbuttonSteering.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].rbuttonSteeringSize.x * resizeFactor.x, mobileControls[mobileControlSelected].rbuttonSteeringSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].rbuttonSteeringPos.x, 0f, 1f - mobileControls[mobileControlSelected].rbuttonSteeringSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].rbuttonSteeringPos.y, 0f, 1f - mobileControls[mobileControlSelected].rbuttonSteeringSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_rbuttonSteering.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].rbuttonSteeringSize.x, mobileControls[mobileControlSelected].rbuttonSteeringSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].rbuttonSteeringPos.x, 0f, 1f - mobileControls[mobileControlSelected].rbuttonSteeringSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].rbuttonSteeringPos.y, 0f, 1f - mobileControls[mobileControlSelected].rbuttonSteeringSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				if (mobileControls[mobileControlSelected].nitroIcon != null)
				{
					mobileControls[mobileControlSelected].gt_nitro = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_nitro.name = "NitroInput";
					mobileControls[mobileControlSelected].gt_nitro.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_nitro.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_nitro.texture = mobileControls[mobileControlSelected].nitroIcon;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_nitro.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].nitroSize.x * resizeFactor.x, mobileControls[mobileControlSelected].nitroSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].nitroPos.x, 0f, 1f - mobileControls[mobileControlSelected].nitroSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].nitroPos.y, 0f, 1f - mobileControls[mobileControlSelected].nitroSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_nitro.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].nitroSize.x, mobileControls[mobileControlSelected].nitroSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].nitroPos.x, 0f, 1f - mobileControls[mobileControlSelected].nitroSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].nitroPos.y, 0f, 1f - mobileControls[mobileControlSelected].nitroSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_nitro.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				if (mobileControls[mobileControlSelected].shiftDwnIcon != null)
				{
					mobileControls[mobileControlSelected].gt_shiftDwn = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_shiftDwn.name = "ShiftDownInput";
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_shiftDwn.texture = mobileControls[mobileControlSelected].shiftDwnIcon;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_shiftDwn.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].shiftDownSize.x * resizeFactor.x, mobileControls[mobileControlSelected].shiftDownSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].shiftDownPos.x, 0f, 1f - mobileControls[mobileControlSelected].shiftDownSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].shiftDownPos.y, 0f, 1f - mobileControls[mobileControlSelected].shiftDownSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_shiftDwn.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].shiftDownSize.x, mobileControls[mobileControlSelected].shiftDownSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].shiftDownPos.x, 0f, 1f - mobileControls[mobileControlSelected].shiftDownSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].shiftDownPos.y, 0f, 1f - mobileControls[mobileControlSelected].shiftDownSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
				if (mobileControls[mobileControlSelected].shiftUpIcon != null)
				{
					mobileControls[mobileControlSelected].gt_shiftUp = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_shiftUp.name = "ShiftUpInput";
					mobileControls[mobileControlSelected].gt_shiftUp.transform.parent = controlsRoot.transform;
					mobileControls[mobileControlSelected].gt_shiftUp.transform.localScale = buttonScale;
					mobileControls[mobileControlSelected].gt_shiftUp.texture = mobileControls[mobileControlSelected].shiftUpIcon;
					if (mobileControls[mobileControlSelected].autoResize)
					{
						mobileControls[mobileControlSelected].gt_shiftUp.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].shiftUpSize.x * resizeFactor.x, mobileControls[mobileControlSelected].shiftUpSize.y * resizeFactor.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].shiftUpPos.x, 0f, 1f - mobileControls[mobileControlSelected].shiftUpSize.x * resizeFactor.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].shiftUpPos.y, 0f, 1f - mobileControls[mobileControlSelected].shiftUpSize.y * resizeFactor.y / (float)Screen.height);
					}
					else
					{
						mobileControls[mobileControlSelected].gt_shiftUp.pixelInset = new Rect(0f, 0f, mobileControls[mobileControlSelected].shiftUpSize.x, mobileControls[mobileControlSelected].shiftUpSize.y);
						buttonPos.x = Mathf.Clamp(mobileControls[mobileControlSelected].shiftUpPos.x, 0f, 1f - mobileControls[mobileControlSelected].shiftUpSize.x / (float)Screen.width);
						buttonPos.y = Mathf.Clamp(1f - mobileControls[mobileControlSelected].shiftUpPos.y, 0f, 1f - mobileControls[mobileControlSelected].shiftUpSize.y / (float)Screen.height);
					}
					mobileControls[mobileControlSelected].gt_shiftUp.transform.position = new Vector3(buttonPos.x, buttonPos.y, 1f);
				}
			}
		}
		// Seeds the accelerometer filter with the current tilt, so steering does not ease in from
		// 0. This runs whenever the selected layout uses an accelerometer mode, whatever
		// controlType is.
		if (mobileControls.Count > 0 && mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerX)
		{
			mobileControls[mobileControlSelected].lowPassValue = Input.acceleration.x;
			mobileControls[mobileControlSelected].LowPassFilterFactor = mobileControls[mobileControlSelected].AccelerometerUpdateInterval / mobileControls[mobileControlSelected].LowPassKernelWidthInSeconds;
		}
		else if (mobileControls.Count > 0 && mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerY)
		{
			mobileControls[mobileControlSelected].lowPassValue = Input.acceleration.y;
			mobileControls[mobileControlSelected].LowPassFilterFactor = mobileControls[mobileControlSelected].AccelerometerUpdateInterval / mobileControls[mobileControlSelected].LowPassKernelWidthInSeconds;
		}
		// Seeds each raw-filtered axis the same way, but only under the control types whose
		// analogue routine reads it; the routine recomputes the factor every frame as well.
		if (steerRawInput.analogRawInputs && (controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && !carInput.digitalControl)))
		{
			steerRawInput.lowPassValue = Input.GetAxis(steeringAxis);
			steerRawInput.LowPassFilterFactor = steerRawInput.updateInterval / steerRawInput.LowPassKernelWidthInSeconds;
		}
		if (throttleRawInput.analogRawInputs && (controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && !carInput.digitalControl)))
		{
			throttleRawInput.lowPassValue = Input.GetAxis(throttleAxis);
			throttleRawInput.LowPassFilterFactor = throttleRawInput.updateInterval / throttleRawInput.LowPassKernelWidthInSeconds;
		}
		if (brakeRawInput.analogRawInputs && (controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && !carInput.digitalControl)))
		{
			brakeRawInput.lowPassValue = Input.GetAxis(brakeAxis);
			brakeRawInput.LowPassFilterFactor = brakeRawInput.updateInterval / brakeRawInput.LowPassKernelWidthInSeconds;
		}
		if (clutchRawInput.analogRawInputs && (controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && !carInput.digitalControl)))
		{
			clutchRawInput.lowPassValue = Input.GetAxis(clutchAxis);
			clutchRawInput.LowPassFilterFactor = clutchRawInput.updateInterval / clutchRawInput.LowPassKernelWidthInSeconds;
		}
	}

	/// <summary>
	/// Per-frame dispatcher. Input is read in Update, so every ramp uses the Time.deltaTime of the
	/// rendered frame.
	/// </summary>
	private void Update()
	{
		// Once carInput.auto3 is set, the gear-shifter path is switched off; nothing here turns it
		// back on.
		if (carInput.auto3 && useGearShifter)
		{
			useGearShifter = false;
		}
		// While paused (timeScale 0) or under External control, the ramped values are zeroed so
		// they restart from 0 afterwards. Clutch, nitro and carInput itself are left untouched.
		if (Time.timeScale == 0f || controlType == ControlType.External)
		{
			InputState.Handbrake(0f);
			InputState.Brake(0f);
			InputState.Throttle(0f);
			InputState.ThrottleAxis(0f);
			InputState.BrakeAxis(0f);
			InputState.Steer(0f);
		}
		else
		{
			// Without carPilot, nothing is read or written, and InputState keeps its last values.
			if (!carInput.carPilot)
			{
				return;
			}
			// A NaN handbrake would stay NaN through the add-and-clamp ramps, so it is reset
			// first.
			if (float.IsNaN(InputState.Handbrake()))
			{
				InputState.Handbrake(0f);
			}
			switch (controlType)
			{
			case ControlType.Old_Previus_Version:
				if (carInput.digitalControl)
				{
					CarControllerDigitalInputs();
				}
				else
				{
					CarControllerAnalogueInput();
				}
				break;
			case ControlType.Analogue:
				CarControllerAnalogueInput();
				break;
			case ControlType.Keyboard:
				CarControllerDigitalInputs();
				break;
			case ControlType.Mobile:
				// Mobile control with an empty layout list does nothing.
				if (mobileControls.Count > 0)
				{
					CarControllerMobile();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Gamepad and wheel routine. Steering either ramps toward the axis like the keyboard routine
	/// or follows a filtered raw axis. Throttle and brake each sum an axis part and a button part,
	/// each limited to 0..1, and clamp the sum to 1. The results go to carInput at the end, subject
	/// to the auto1, auto2 and auto3 flags.
	/// </summary>
	private void CarControllerAnalogueInput()
	{
		if (!steerRawInput.analogRawInputs)
		{
			// slipSteer is the signed angle between the velocity direction and the car's forward
			// axis, as a fraction of maxSteerAngle (degrees converted to radians); a 6° slip with
			// a 30° maximum gives a magnitude of 0.2.
			Vector3 forward = transform.forward;
			float magnitude = body.velocity.magnitude;
			Vector3 normalized = body.velocity / magnitude;
			float slipAngle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(normalized, forward).y, -1f, 1f));
			float slipSteer = slipAngle / (carInput.maxSteerAngle * Mathf.Deg2Rad);
			// Below 1 unit/s the travel direction is unreliable, and at zero speed the division
			// above yields NaN; in both cases the slip is replaced by 0.
			if (magnitude < 1f)
			{
				slipSteer = 0f;
			}
			float axis = 0f;
			axis = Input.GetAxis(steeringAxis);
			// The keys override the axis. Right wins when both are held, because it is checked
			// last.
			if (Input.GetKey(leftKey))
			{
				axis = -1f;
			}
			if (Input.GetKey(rightKey))
			{
				axis = 1f;
			}
			// Moving the steer left toward the target. If the steer is still right of centre, it
			// is returning, so the release time applies; otherwise the steer time does. The rate
			// is 1 / (time + velo × speed) per second: with SteerTime 1.2, VeloSteerTime 0.1 and
			// 10 units/s, that is 1 / 2.2 ≈ 0.45 per second.
			if (axis < InputState.Steer())
			{
				float steerRate = 0f;
				steerRate = ((!(InputState.Steer() > 0f)) ? (1f / (SteerTime + VeloSteerTime * magnitude)) : (1f / (SteerReleaseTime + VeloSteerReleaseTime * magnitude)));
				// When this move heads toward slipSteer, the rate grows with the distance to it:
				// steer 0.5, slipSteer -0.1 and factor 4 give a multiplier of 1 + 0.6 × 4 = 3.4.
				if (InputState.Steer() > slipSteer)
				{
					steerRate *= 1f + (InputState.Steer() - slipSteer) * SteerCorrectionFactor;
				}
				InputState.Steer(InputState.Steer() - steerRate * Time.deltaTime);
				// Stops at the target instead of overshooting it.
				if (axis > InputState.Steer())
				{
					InputState.Steer(axis);
				}
			}
			else if (axis > InputState.Steer())
			{
				// Mirror of the leftward case for moving right.
				float steerRate = 0f;
				steerRate = ((!(InputState.Steer() < 0f)) ? (1f / (SteerTime + VeloSteerTime * magnitude)) : (1f / (SteerReleaseTime + VeloSteerReleaseTime * magnitude)));
				if (InputState.Steer() < slipSteer)
				{
					steerRate *= 1f + (slipSteer - InputState.Steer()) * SteerCorrectionFactor;
				}
				InputState.Steer(InputState.Steer() + steerRate * Time.deltaTime);
				if (axis < InputState.Steer())
				{
					InputState.Steer(axis);
				}
			}
		}
		else
		{
			// The factor is recomputed every frame, so inspector changes apply at once. The filter
			// moves a fixed fraction per frame rather than per second, so its smoothing time
			// depends on frame rate.
			steerRawInput.LowPassFilterFactor = steerRawInput.updateInterval / steerRawInput.LowPassKernelWidthInSeconds;
			float rawSteer = LowPassFilterAccelerometer(Input.GetAxis(steeringAxis), ref steerRawInput.lowPassValue, steerRawInput.LowPassFilterFactor);
			// Dead-zone remap: the edge of the zone maps to 0, and ±1 stays ±1.
			if (rawSteer > steerRawInput.deadZone || rawSteer < -steerRawInput.deadZone)
			{
				rawSteer = Mathf.Sign(rawSteer) * (Mathf.Abs(rawSteer) - steerRawInput.deadZone) / (1f - steerRawInput.deadZone);
				InputState.Steer(rawSteer * steerRawInput.sensitivity);
			}
			else
			{
				InputState.Steer(0f);
			}
		}
		// Read here but used only at the clutch step further down.
		bool clutchPressed = Input.GetButton(clutchButton);
		if (!overrideThrottleAxis)
		{
			// Maps an axis from -1..1 to 0..1, so an axis resting at -1 reads 0, a centred axis
			// reads 0.5, and a fully pressed one reads 1.
			InputState.ThrottleAxis(Mathf.Clamp((Input.GetAxis(throttleAxis) + 1f) / 2f, -1f, 1f));
		}
		if (!overrideBrakeAxis)
		{
			InputState.BrakeAxis(Mathf.Clamp((Input.GetAxis(brakeAxis) + 1f) / 2f, -1f, 1f));
		}
		bool throttlePressed = Input.GetButton(throttleButton);
		bool brakePressed = Input.GetButton(brakeButton);
		// The button throttle ramps up over ThrottleTime and down over ThrottleReleaseTime; at 60
		// fps with the defaults it gains 1/60 per held frame and loses 1/30 per released frame.
		if (throttlePressed)
		{
			throttleButtonInput += Time.deltaTime / ThrottleTime;
		}
		else
		{
			throttleButtonInput -= Time.deltaTime / ThrottleReleaseTime;
		}
		throttleButtonInput = Mathf.Clamp01(throttleButtonInput);
		// The brake button uses the throttle timings.
		if (brakePressed)
		{
			brakeButtonInput += Time.deltaTime / ThrottleTime;
		}
		else
		{
			brakeButtonInput -= Time.deltaTime / ThrottleReleaseTime;
		}
		brakeButtonInput = Mathf.Clamp01(brakeButtonInput);
		// In pit mode above IRDSWPManager.pitMaxSpeedStatic, the throttle axis and button part are
		// zeroed; in the ramped mode, the axis part then ramps down below.
		if (carInput.GetGoPits() && carInput.GetCarSpeed() > IRDSWPManager.pitMaxSpeedStatic)
		{
			InputState.ThrottleAxis(0f);
			throttleButtonInput = 0f;
		}
		if (!overrideThrottleAxis)
		{
			if (!throttleRawInput.analogRawInputs)
			{
				// Ramped follower. throttleAxisInput climbs while the axis is above the previous
				// frame's combined throttle and falls otherwise, so it approaches the axis at the
				// ThrottleTime and ThrottleReleaseTime rates instead of jumping to it.
				if (InputState.ThrottleAxis() > InputState.Throttle())
				{
					throttleAxisInput += Time.deltaTime / ThrottleTime;
				}
				else
				{
					throttleAxisInput -= Time.deltaTime / ThrottleReleaseTime;
				}
			}
			else
			{
				throttleRawInput.LowPassFilterFactor = throttleRawInput.updateInterval / throttleRawInput.LowPassKernelWidthInSeconds;
				float rawThrottle = LowPassFilterAccelerometer(InputState.ThrottleAxis(), ref throttleRawInput.lowPassValue, throttleRawInput.LowPassFilterFactor);
				if (rawThrottle > throttleRawInput.deadZone || rawThrottle < -throttleRawInput.deadZone)
				{
					rawThrottle = Mathf.Sign(rawThrottle) * (Mathf.Abs(rawThrottle) - throttleRawInput.deadZone) / (1f - throttleRawInput.deadZone);
					throttleAxisInput = rawThrottle * throttleRawInput.sensitivity;
				}
				else
				{
					throttleAxisInput = 0f;
				}
			}
		}
		// Axis and button parts are clamped separately, and then their sum is clamped, so either
		// part alone can reach full throttle.
		throttleAxisInput = Mathf.Clamp01(throttleAxisInput);
		InputState.Throttle(throttleAxisInput + throttleButtonInput);
		InputState.Throttle(Mathf.Clamp01(InputState.Throttle()));
		if (!overrideBrakeAxis)
		{
			if (!brakeRawInput.analogRawInputs)
			{
				// Without raw filtering, the brake axis is used directly, with no ramp.
				brakeAxisInput = InputState.BrakeAxis();
			}
			else
			{
				brakeRawInput.LowPassFilterFactor = brakeRawInput.updateInterval / brakeRawInput.LowPassKernelWidthInSeconds;
				float rawBrake = LowPassFilterAccelerometer(InputState.BrakeAxis(), ref brakeRawInput.lowPassValue, brakeRawInput.LowPassFilterFactor);
				if (rawBrake > brakeRawInput.deadZone || rawBrake < -brakeRawInput.deadZone)
				{
					rawBrake = Mathf.Sign(rawBrake) * (Mathf.Abs(rawBrake) - brakeRawInput.deadZone) / (1f - brakeRawInput.deadZone);
					brakeAxisInput = rawBrake * brakeRawInput.sensitivity;
				}
				else
				{
					brakeAxisInput = 0f;
				}
			}
		}
		InputState.Brake(brakeAxisInput + brakeButtonInput);
		InputState.Brake(Mathf.Clamp01(InputState.Brake()));
		// The handbrake ramps with its own times and responds to either the key or the Input
		// Manager button.
		bool handbrakePressed = Input.GetKey(handbrakeKey) || Input.GetButton(handbrakeButton);
		InputState.Handbrake(Mathf.Clamp01(InputState.Handbrake() + ((!handbrakePressed) ? (-Time.deltaTime / handbrakeReleaseTime) : (Time.deltaTime / handbrakeTime))));
		// clutchInput drops toward 0 while the button is held and climbs back to 1 when it is
		// released.
		if (clutchPressed)
		{
			clutchInput -= Time.deltaTime / clutchTime;
		}
		else
		{
			clutchInput += Time.deltaTime / clutchReleaseTime;
		}
		clutchInput = Mathf.Clamp01(clutchInput);
		// Without the gear shifter, shifting is edge-triggered: one shift per button press.
		if (!useGearShifter)
		{
			if (Input.GetButtonDown(shiftUpButton))
			{
				carInput.shiftUp();
			}
			if (Input.GetButtonDown(shiftDownButton))
			{
				carInput.shiftDown();
			}
		}
		else if (!drivetrain.Automatic && gearShifterButtons.Count > 0)
		{
			// Each frame the gear follows the first held button in list order, or gear 1 when none
			// is held; index 0 maps to gear 0 and index i maps to gear i + 1. Holding the button
			// at index 3 asks for gear 4, which is clamped to gear 3 when there are only four gear
			// ratios.
			int targetGear = 1;
			for (int i = 0; i < gearShifterButtons.Count; i++)
			{
				if (Input.GetButton(gearShifterButtons[i]))
				{
					if (i == 0)
					{
						targetGear = i;
						break;
					}
					targetGear = i + 1;
					break;
				}
			}
			if (targetGear > drivetrain.GearRatios.Length - 1)
			{
				targetGear = drivetrain.GearRatios.Length - 1;
			}
			// Called on every frame of this path, whether or not the requested gear changed.
			drivetrain.changeGearToTarget(targetGear, 0f);
		}
		if (Input.GetButtonDown(startEngineButton))
		{
			carInput.StartEngine();
		}
		if (!overrideNitroInput)
		{
			if (Input.GetButton(nitroButton))
			{
				carInput.activateNitro = true;
			}
			else
			{
				carInput.activateNitro = false;
			}
		}
		InputState.Brake(Mathf.Clamp01(InputState.Brake()));
		// auto2, auto1 and auto3 each stop one value (steer, brake and throttle respectively) from
		// being written here; the handbrake is always written.
		if (!carInput.auto2)
		{
			carInput.steerInput = InputState.Steer();
		}
		if (!carInput.auto1)
		{
			carInput.brake = InputState.Brake();
		}
		if (!carInput.auto3)
		{
			carInput.inputTorque = InputState.Throttle();
		}
		carInput.handBrakeInput = InputState.Handbrake();
		// Clutch axis part. Without filtering, it is the axis remapped to 0..1; with filtering, a
		// value inside the dead zone leaves it at 0.
		float clutchAxisInput = 0f;
		if (!clutchRawInput.analogRawInputs)
		{
			clutchAxisInput = Mathf.Clamp((Input.GetAxis(clutchAxis) + 1f) / 2f, -1f, 1f);
		}
		else
		{
			clutchRawInput.LowPassFilterFactor = clutchRawInput.updateInterval / clutchRawInput.LowPassKernelWidthInSeconds;
			float rawClutch = LowPassFilterAccelerometer(Mathf.Clamp((Input.GetAxis(clutchAxis) + 1f) / 2f, -1f, 1f), ref clutchRawInput.lowPassValue, clutchRawInput.LowPassFilterFactor);
			if (rawClutch > clutchRawInput.deadZone || rawClutch < -clutchRawInput.deadZone)
			{
				rawClutch = Mathf.Sign(rawClutch) * (Mathf.Abs(rawClutch) - clutchRawInput.deadZone) / (1f - clutchRawInput.deadZone);
				clutchAxisInput = rawClutch * clutchRawInput.sensitivity;
			}
		}
		// The axis part and the ramped button part multiply, so either one at 0 gives 0; an axis
		// of 0.8 and a clutchInput of 0.5 give 0.4.
		carInput.inputClutch = Mathf.Clamp01(clutchAxisInput * clutchInput);
		// Each press toggles the siren.
		if (Input.GetButtonDown(activateSirenButton))
		{
			if (carInput.activatePoliceSiren)
			{
				carInput.activatePoliceSiren = false;
			}
			else
			{
				carInput.activatePoliceSiren = true;
			}
		}
	}

	/// <summary>
	/// Keyboard routine. Steering ramps toward -1, 0 or 1 with the same speed- and slip-dependent
	/// rate as the analogue routine. Throttle and brake ramp up while held and down when released,
	/// and everything is copied to carInput at the end.
	/// </summary>
	private void CarControllerDigitalInputs()
	{
		Vector3 forward = carTransform.forward;
		// Same slip estimate as the analogue routine; zero speed and speeds below 1 give 0.
		float magnitude = body.velocity.magnitude;
		Vector3 normalized = body.velocity / magnitude;
		float slipAngle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(normalized, forward).y, -1f, 1f));
		float slipSteer = slipAngle / (carInput.maxSteerAngle * Mathf.Deg2Rad);
		if (magnitude < 1f)
		{
			slipSteer = 0f;
		}
		// No key means centre. Right wins over left, because it is checked last.
		float targetSteer = 0f;
		if (Input.GetKey(leftKey))
		{
			targetSteer = -1f;
		}
		if (Input.GetKey(rightKey))
		{
			targetSteer = 1f;
		}
		if (targetSteer < InputState.Steer())
		{
			float steerRate = 0f;
			steerRate = ((!(InputState.Steer() > 0f)) ? (1f / (SteerTime + VeloSteerTime * magnitude)) : (1f / (SteerReleaseTime + VeloSteerReleaseTime * magnitude)));
			if (InputState.Steer() > slipSteer)
			{
				steerRate *= 1f + (InputState.Steer() - slipSteer) * SteerCorrectionFactor;
			}
			InputState.Steer(InputState.Steer() - steerRate * Time.deltaTime);
			if (targetSteer > InputState.Steer())
			{
				InputState.Steer(targetSteer);
			}
		}
		else if (targetSteer > InputState.Steer())
		{
			float steerRate = 0f;
			steerRate = ((!(InputState.Steer() < 0f)) ? (1f / (SteerTime + VeloSteerTime * magnitude)) : (1f / (SteerReleaseTime + VeloSteerReleaseTime * magnitude)));
			if (InputState.Steer() < slipSteer)
			{
				steerRate *= 1f + (slipSteer - InputState.Steer()) * SteerCorrectionFactor;
			}
			InputState.Steer(InputState.Steer() + steerRate * Time.deltaTime);
			if (targetSteer < InputState.Steer())
			{
				InputState.Steer(targetSteer);
			}
		}
		bool throttlePressed = Input.GetKey(throttleKey);
		bool brakePressed = Input.GetKey(brakesKey);
		bool clutchPressed = Input.GetKey(clutchKey);
		if (!overrideNitroInput)
		{
			if (Input.GetKey(nitroKey))
			{
				carInput.activateNitro = true;
			}
			else
			{
				carInput.activateNitro = false;
			}
		}
		// altThrottleKey takes precedence over throttleKey. Both raise Throttle by deltaTime /
		// ThrottleTime per frame, so with ThrottleTime 1, full throttle takes one second.
		if (Input.GetKey(altThrottleKey))
		{
			InputState.Throttle(InputState.Throttle() + Time.deltaTime / ThrottleTime);
			InputState.ThrottleAxis(InputState.ThrottleAxis() + Time.deltaTime / ThrottleTime);
		}
		else if (throttlePressed)
		{
			InputState.Throttle(InputState.Throttle() + Time.deltaTime / ThrottleTime);
			if (InputState.ThrottleAxis() < 0f)
			{
				InputState.ThrottleAxis(0f);
			}
			InputState.ThrottleAxis(InputState.ThrottleAxis() + Time.deltaTime / ThrottleTime);
		}
		else
		{
			InputState.Throttle(InputState.Throttle() - Time.deltaTime / ThrottleReleaseTime);
		}
		InputState.Throttle(Mathf.Clamp01(InputState.Throttle()));
		// The brake ramp speed depends on drivetrain.wheelTorqueSum. Below 0.2 it uses
		// ThrottleTime and ThrottleReleaseTime; otherwise, or when there is no drivetrain, it uses
		// the Traction times. With the defaults at 60 fps, a held brake gains 1/60 per frame in
		// the first case and 1/600 in the second.
		if (brakePressed)
		{
			if (drivetrain != null && drivetrain.wheelTorqueSum < 0.2f)
			{
				InputState.Brake(InputState.Brake() + Time.deltaTime / ThrottleTime);
			}
			else
			{
				InputState.Brake(InputState.Brake() + Time.deltaTime / ThrottleTimeTraction);
			}
		}
		else if (drivetrain != null && drivetrain.wheelTorqueSum < 0.2f)
		{
			InputState.Brake(InputState.Brake() - Time.deltaTime / ThrottleReleaseTime);
		}
		else
		{
			InputState.Brake(InputState.Brake() - Time.deltaTime / ThrottleReleaseTimeTraction);
		}
		InputState.Brake(Mathf.Clamp01(InputState.Brake()));
		// The keyboard handbrake listens to handbrakeKey only.
		InputState.Handbrake(Mathf.Clamp01(InputState.Handbrake() + ((!Input.GetKey(handbrakeKey)) ? (-Time.deltaTime / handbrakeReleaseTime) : (Time.deltaTime / handbrakeTime))));
		if (clutchPressed)
		{
			clutchInput -= Time.deltaTime / clutchTime;
		}
		else
		{
			clutchInput += Time.deltaTime / clutchReleaseTime;
		}
		clutchInput = Mathf.Clamp01(clutchInput);
		if (Input.GetKeyDown(shiftUpKey))
		{
			carInput.shiftUp();
		}
		if (Input.GetKeyDown(shiftDownKey))
		{
			carInput.shiftDown();
		}
		if (Input.GetKeyDown(startEngineKey))
		{
			carInput.StartEngine();
		}
		if (!carInput.auto2)
		{
			carInput.steerInput = InputState.Steer();
		}
		if (!carInput.auto1)
		{
			carInput.brake = InputState.Brake();
		}
		if (!carInput.auto3)
		{
			carInput.inputTorque = InputState.Throttle();
		}
		carInput.handBrakeInput = InputState.Handbrake();
		// The keyboard clutch is passed on as the ramped value, with no axis part.
		carInput.inputClutch = clutchInput;
		if (Input.GetKeyDown(activateSirenKey))
		{
			if (carInput.activatePoliceSiren)
			{
				carInput.activatePoliceSiren = false;
			}
			else
			{
				carInput.activatePoliceSiren = true;
			}
		}
	}

	/// <summary>
	/// Touch routine. It clears the pressed flags, checks every active touch against the on-screen
	/// buttons and the steering sector, and restores idle alpha on untouched buttons. It then ramps
	/// throttle, brake, handbrake and clutch as the keyboard routine does, derives steering from
	/// the layout's mobileType, and writes the results to carInput.
	/// </summary>
	private void CarControllerMobile()
	{
		float steerValue = 0f;
		brake = false;
		throttle = false;
		shiftUpTouched = false;
		shiftDownTouched = false;
		handBrake = false;
		rSteer = false;
		lSteer = false;
		clutchs = false;
		nitro = false;
		// Custom buttons start each frame idle; a touch below marks them pressed again.
		if (mobileControls[mobileControlSelected].customButtons.Count > 0)
		{
			for (int i = 0; i < mobileControls[mobileControlSelected].customButtons.Count; i++)
			{
				if (mobileControls[mobileControlSelected].customButtons[i].gt_button == null)
				{
					continue;
				}
				mobileControls[mobileControlSelected].customButtons[i].pressed = false;
				Color color = mobileControls[mobileControlSelected].customButtons[i].gt_button.color;
				color.a = mobileControls[mobileControlSelected].customButtons[i].alpha;
				mobileControls[mobileControlSelected].customButtons[i].gt_button.color = color;
			}
		}
		if (Input.touchCount > 0)
		{
			bool touchSteerActive = false;
			// Every touch is tested against every button, so one finger can press overlapping
			// buttons and several fingers can press different ones.
			for (int j = 0; j < Input.touchCount; j++)
			{
				Touch touch = Input.GetTouch(j);
				Vector2 position = touch.position;
				Vector2 guiPosition = position;
				// HitTest takes screen coordinates (y up), while the steering sector is a GUI rect
				// (y down), so a flipped copy is kept for the sector test.
				guiPosition.y = (float)Screen.height - guiPosition.y;
				// Touches in the Ended phase are ignored; every other phase, including Canceled,
				// counts as held.
				if (touch.phase != TouchPhase.Ended)
				{
					if (mobileControls[mobileControlSelected].customButtons.Count > 0)
					{
						for (int k = 0; k < mobileControls[mobileControlSelected].customButtons.Count; k++)
						{
							if (mobileControls[mobileControlSelected].customButtons[k].gt_button == null)
							{
								continue;
							}
							if (mobileControls[mobileControlSelected].customButtons[k].gt_button.HitTest(position))
							{
								mobileControls[mobileControlSelected].customButtons[k].pressed = true;
								Color color = mobileControls[mobileControlSelected].customButtons[k].gt_button.color;
								color.a = mobileControls[mobileControlSelected].customButtons[k].alphaDown;
								mobileControls[mobileControlSelected].customButtons[k].gt_button.color = color;
								// The message is sent on every frame and for every touch on the
								// button, not once per press; a receiver without the method is
								// ignored.
								if (mobileControls[mobileControlSelected].customButtons[k].targetObject != null && mobileControls[mobileControlSelected].customButtons[k].targetFunction.Length > 0)
								{
									if (mobileControls[mobileControlSelected].customButtons[k].paramFunction != null)
									{
										mobileControls[mobileControlSelected].customButtons[k].targetObject.SendMessage(mobileControls[mobileControlSelected].customButtons[k].targetFunction, mobileControls[mobileControlSelected].customButtons[k].paramFunction, SendMessageOptions.DontRequireReceiver);
									}
									else
									{
										mobileControls[mobileControlSelected].customButtons[k].targetObject.SendMessage(mobileControls[mobileControlSelected].customButtons[k].targetFunction, SendMessageOptions.DontRequireReceiver);
									}
								}
							}
						}
					}
					if (mobileControls[mobileControlSelected].gt_shiftUp != null && mobileControls[mobileControlSelected].gt_shiftUp.HitTest(position))
					{
						shiftUpTouched = true;
						Color color = mobileControls[mobileControlSelected].gt_shiftUp.color;
						color.a = mobileControls[mobileControlSelected].shiftUpAlphaDown;
						mobileControls[mobileControlSelected].gt_shiftUp.color = color;
					}
					if (mobileControls[mobileControlSelected].gt_shiftDwn != null && mobileControls[mobileControlSelected].gt_shiftDwn.HitTest(position))
					{
						shiftDownTouched = true;
						Color color = mobileControls[mobileControlSelected].gt_shiftDwn.color;
						color.a = mobileControls[mobileControlSelected].shiftDownAlphaDown;
						mobileControls[mobileControlSelected].gt_shiftDwn.color = color;
					}
					if (mobileControls[mobileControlSelected].gt_accel != null && mobileControls[mobileControlSelected].gt_accel.HitTest(position))
					{
						throttle = true;
						Color color = mobileControls[mobileControlSelected].gt_accel.color;
						color.a = mobileControls[mobileControlSelected].accelAlphaDown;
						mobileControls[mobileControlSelected].gt_accel.color = color;
					}
					if (mobileControls[mobileControlSelected].gt_brake != null && mobileControls[mobileControlSelected].gt_brake.HitTest(position))
					{
						brake = true;
						Color color = mobileControls[mobileControlSelected].gt_brake.color;
						color.a = mobileControls[mobileControlSelected].brakeAlphaDown;
						mobileControls[mobileControlSelected].gt_brake.color = color;
					}
					if (mobileControls[mobileControlSelected].gt_handBrake != null && mobileControls[mobileControlSelected].gt_handBrake.HitTest(position))
					{
						handBrake = true;
						Color color = mobileControls[mobileControlSelected].gt_handBrake.color;
						color.a = mobileControls[mobileControlSelected].handBrakeAlphaDown;
						mobileControls[mobileControlSelected].gt_handBrake.color = color;
					}
					if (mobileControls[mobileControlSelected].gt_nitro != null && mobileControls[mobileControlSelected].gt_nitro.HitTest(position))
					{
						nitro = true;
						Color color = mobileControls[mobileControlSelected].gt_nitro.color;
						color.a = mobileControls[mobileControlSelected].nitroAlphaDown;
						mobileControls[mobileControlSelected].gt_nitro.color = color;
					}
					if (mobileControls[mobileControlSelected].gt_clutch != null && mobileControls[mobileControlSelected].gt_clutch.HitTest(position))
					{
						clutchs = true;
						Color color = mobileControls[mobileControlSelected].gt_clutch.color;
						color.a = mobileControls[mobileControlSelected].clutchAlphaDown;
						mobileControls[mobileControlSelected].gt_clutch.color = color;
					}
					// On the first frame a touch is in the sector, its position becomes the start
					// point. The steer is then the horizontal drag from there divided by
					// touchSteeringLength, clamped to ±1. With several touches in the sector, the
					// later one in the list sets the value.
					if (mobileControls[mobileControlSelected].touchSteering != null && mobileControls[mobileControlSelected].rTouchStrSector.Contains(guiPosition) && mobileControls[mobileControlSelected].mobileType == MobileType.TouchSteering)
					{
						touchSteerActive = true;
						if (!mobileControls[mobileControlSelected].wasLastTouchStr)
						{
							mobileControls[mobileControlSelected].wasLastTouchStr = true;
							mobileControls[mobileControlSelected].touchSteeringFirstHitPos = Input.GetTouch(j).position;
						}
						steerValue = Mathf.Clamp((Input.GetTouch(j).position.x - mobileControls[mobileControlSelected].touchSteeringFirstHitPos.x) / mobileControls[mobileControlSelected].touchSteeringLength, -1f, 1f);
					}
					// Steering buttons give full lock. Left is checked after right, so it wins
					// when both are held.
					if (mobileControls[mobileControlSelected].gt_rbuttonSteering != null && mobileControls[mobileControlSelected].gt_rbuttonSteering.HitTest(position))
					{
						steerValue = 1f;
						rSteer = true;
						Color color = mobileControls[mobileControlSelected].gt_rbuttonSteering.color;
						color.a = mobileControls[mobileControlSelected].rbuttonSteeringAlphaDown;
						mobileControls[mobileControlSelected].gt_rbuttonSteering.color = color;
					}
					if (mobileControls[mobileControlSelected].gt_lbuttonSteering != null && mobileControls[mobileControlSelected].gt_lbuttonSteering.HitTest(position))
					{
						steerValue = -1f;
						lSteer = true;
						Color color = mobileControls[mobileControlSelected].gt_lbuttonSteering.color;
						color.a = mobileControls[mobileControlSelected].lbuttonSteeringAlphaDown;
						mobileControls[mobileControlSelected].gt_lbuttonSteering.color = color;
					}
				}
			}
			// Releasing a shift button re-arms it for the next press.
			if (!shiftUpTouched)
			{
				wasShiftUpTouched = false;
			}
			if (!shiftDownTouched)
			{
				wasShiftDownTouched = false;
			}
			// With no touch in the sector, the drag ends and the target returns to centre.
			if (!touchSteerActive && mobileControls[mobileControlSelected].mobileType == MobileType.TouchSteering)
			{
				mobileControls[mobileControlSelected].wasLastTouchStr = false;
				steerValue = 0f;
			}
		}
		else
		{
			// With no touches at all, the ramped values are zeroed at once instead of ramped down,
			// and both shift buttons are re-armed.
			mobileControls[mobileControlSelected].wasLastTouchStr = false;
			steerValue = 0f;
			InputState.Steer(0f);
			InputState.Brake(0f);
			InputState.Throttle(0f);
			InputState.Handbrake(0f);
			wasShiftDownTouched = false;
			wasShiftUpTouched = false;
		}
		// Buttons not touched this frame go back to their idle alpha.
		if (mobileControls[mobileControlSelected].gt_shiftUp != null && !shiftUpTouched)
		{
			Color color = mobileControls[mobileControlSelected].gt_shiftUp.color;
			color.a = mobileControls[mobileControlSelected].shiftUpAlpha;
			mobileControls[mobileControlSelected].gt_shiftUp.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_shiftDwn != null && !shiftDownTouched)
		{
			Color color = mobileControls[mobileControlSelected].gt_shiftDwn.color;
			color.a = mobileControls[mobileControlSelected].shiftDownAlpha;
			mobileControls[mobileControlSelected].gt_shiftDwn.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_accel != null && !throttle)
		{
			Color color = mobileControls[mobileControlSelected].gt_accel.color;
			color.a = mobileControls[mobileControlSelected].accelAlpha;
			mobileControls[mobileControlSelected].gt_accel.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_brake != null && !brake)
		{
			Color color = mobileControls[mobileControlSelected].gt_brake.color;
			color.a = mobileControls[mobileControlSelected].brakeAlpha;
			mobileControls[mobileControlSelected].gt_brake.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_handBrake != null && !handBrake)
		{
			Color color = mobileControls[mobileControlSelected].gt_handBrake.color;
			color.a = mobileControls[mobileControlSelected].handBrakeAlpha;
			mobileControls[mobileControlSelected].gt_handBrake.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_nitro != null && !nitro)
		{
			Color color = mobileControls[mobileControlSelected].gt_nitro.color;
			color.a = mobileControls[mobileControlSelected].nitroAlpha;
			mobileControls[mobileControlSelected].gt_nitro.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_clutch != null && !clutchs)
		{
			Color color = mobileControls[mobileControlSelected].gt_clutch.color;
			color.a = mobileControls[mobileControlSelected].clutchAlpha;
			mobileControls[mobileControlSelected].gt_clutch.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_rbuttonSteering != null && !rSteer)
		{
			Color color = mobileControls[mobileControlSelected].gt_rbuttonSteering.color;
			color.a = mobileControls[mobileControlSelected].rbuttonSteeringAlpha;
			mobileControls[mobileControlSelected].gt_rbuttonSteering.color = color;
		}
		if (mobileControls[mobileControlSelected].gt_lbuttonSteering != null && !lSteer)
		{
			Color color = mobileControls[mobileControlSelected].gt_lbuttonSteering.color;
			color.a = mobileControls[mobileControlSelected].lbuttonSteeringAlpha;
			mobileControls[mobileControlSelected].gt_lbuttonSteering.color = color;
		}
		if (!overrideNitroInput)
		{
			if (nitro)
			{
				carInput.activateNitro = true;
			}
			else
			{
				carInput.activateNitro = false;
			}
		}
		// Throttle, brake, handbrake and clutch ramp exactly as in the keyboard routine, driven by
		// the touch flags.
		if (throttle)
		{
			InputState.Throttle(InputState.Throttle() + Time.deltaTime / ThrottleTime);
			if (InputState.ThrottleAxis() < 0f)
			{
				InputState.ThrottleAxis(0f);
			}
			InputState.ThrottleAxis(InputState.ThrottleAxis() + Time.deltaTime / ThrottleTime);
		}
		else
		{
			InputState.Throttle(InputState.Throttle() - Time.deltaTime / ThrottleReleaseTime);
		}
		InputState.Throttle(Mathf.Clamp01(InputState.Throttle()));
		if (brake)
		{
			if (drivetrain != null && drivetrain.wheelTorqueSum < 0.2f)
			{
				InputState.Brake(InputState.Brake() + Time.deltaTime / ThrottleTime);
			}
			else
			{
				InputState.Brake(InputState.Brake() + Time.deltaTime / ThrottleTimeTraction);
			}
		}
		else if (drivetrain != null && drivetrain.wheelTorqueSum < 0.2f)
		{
			InputState.Brake(InputState.Brake() - Time.deltaTime / ThrottleReleaseTime);
		}
		else
		{
			InputState.Brake(InputState.Brake() - Time.deltaTime / ThrottleReleaseTimeTraction);
		}
		InputState.Brake(Mathf.Clamp01(InputState.Brake()));
		InputState.Handbrake(Mathf.Clamp01(InputState.Handbrake() + ((!handBrake) ? (-Time.deltaTime / handbrakeReleaseTime) : (Time.deltaTime / handbrakeTime))));
		if (clutchs)
		{
			clutchInput -= Time.deltaTime / clutchTime;
		}
		else
		{
			clutchInput += Time.deltaTime / clutchReleaseTime;
		}
		clutchInput = Mathf.Clamp01(clutchInput);
		// Edge-triggered shifts: one shift per touch until the button is released.
		if (shiftUpTouched && !wasShiftUpTouched)
		{
			carInput.shiftUp();
			wasShiftUpTouched = true;
		}
		if (shiftDownTouched && !wasShiftDownTouched)
		{
			carInput.shiftDown();
			wasShiftDownTouched = true;
		}
		switch (mobileControls[mobileControlSelected].mobileType)
		{
		// The accelerometer modes replace steerValue with the filtered tilt, then apply the dead
		// zone and sensitivity directly, with no ramp.
		case MobileType.AccelerometerX:
		case MobileType.AccelerometerY:
			if (mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerX)
			{
				steerValue = LowPassFilterAccelerometer(Input.acceleration.x, ref mobileControls[mobileControlSelected].lowPassValue, mobileControls[mobileControlSelected].LowPassFilterFactor);
			}
			else if (mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerY)
			{
				steerValue = LowPassFilterAccelerometer(Input.acceleration.y, ref mobileControls[mobileControlSelected].lowPassValue, mobileControls[mobileControlSelected].LowPassFilterFactor);
			}
			if (steerValue > mobileControls[mobileControlSelected].accelerometerDeadZone || steerValue < -mobileControls[mobileControlSelected].accelerometerDeadZone)
			{
				steerValue = Mathf.Sign(steerValue) * (Mathf.Abs(steerValue) - mobileControls[mobileControlSelected].accelerometerDeadZone) / (1f - mobileControls[mobileControlSelected].accelerometerDeadZone);
				InputState.Steer(steerValue * mobileControls[mobileControlSelected].steerSensitivity);
			}
			else
			{
				InputState.Steer(0f);
			}
			break;
		case MobileType.TouchSteering:
		case MobileType.ButtonsSteering:
			// Touch and button steering either map steerValue directly through the dead zone or
			// hand it to the ramped steering.
			if (mobileControls[mobileControlSelected].accelerometerSettings)
			{
				if (steerValue > mobileControls[mobileControlSelected].accelerometerDeadZone || steerValue < -mobileControls[mobileControlSelected].accelerometerDeadZone)
				{
					steerValue = Mathf.Sign(steerValue) * (Mathf.Abs(steerValue) - mobileControls[mobileControlSelected].accelerometerDeadZone) / (1f - mobileControls[mobileControlSelected].accelerometerDeadZone);
					InputState.Steer(steerValue * mobileControls[mobileControlSelected].steerSensitivity);
				}
				else
				{
					InputState.Steer(0f);
				}
			}
			else
			{
				CarControllerDigitalMobileInputs(steerValue);
			}
			break;
		}
		if (!carInput.auto2)
		{
			carInput.steerInput = InputState.Steer();
		}
		if (!carInput.auto1)
		{
			carInput.brake = InputState.Brake();
		}
		if (!carInput.auto3)
		{
			carInput.inputTorque = InputState.Throttle();
		}
		carInput.handBrakeInput = InputState.Handbrake();
		// This routine writes the clutch but never triggers engine start or the siren.
		carInput.inputClutch = clutchInput;
	}

	/// <summary>
	/// The steering ramp of the keyboard routine, aimed at the target passed in from the touch code
	/// instead of at key states.
	/// </summary>
	private void CarControllerDigitalMobileInputs(float myInput)
	{
		Vector3 forward = carTransform.forward;
		float magnitude = body.velocity.magnitude;
		Vector3 normalized = body.velocity / magnitude;
		float slipAngle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(normalized, forward).y, -1f, 1f));
		float slipSteer = slipAngle / (carInput.maxSteerAngle * Mathf.Deg2Rad);
		if (magnitude < 1f)
		{
			slipSteer = 0f;
		}
		float axis = myInput;
		if (axis < InputState.Steer())
		{
			float steerRate = 0f;
			steerRate = ((!(InputState.Steer() > 0f)) ? (1f / (SteerTime + VeloSteerTime * magnitude)) : (1f / (SteerReleaseTime + VeloSteerReleaseTime * magnitude)));
			if (InputState.Steer() > slipSteer)
			{
				steerRate *= 1f + (InputState.Steer() - slipSteer) * SteerCorrectionFactor;
			}
			InputState.Steer(InputState.Steer() - steerRate * Time.deltaTime);
			if (axis > InputState.Steer())
			{
				InputState.Steer(axis);
			}
			return;
		}
		if (axis > InputState.Steer())
		{
			float steerRate = 0f;
			steerRate = ((!(InputState.Steer() < 0f)) ? (1f / (SteerTime + VeloSteerTime * magnitude)) : (1f / (SteerReleaseTime + VeloSteerReleaseTime * magnitude)));
			if (InputState.Steer() < slipSteer)
			{
				steerRate *= 1f + (slipSteer - InputState.Steer()) * SteerCorrectionFactor;
			}
			InputState.Steer(InputState.Steer() + steerRate * Time.deltaTime);
			if (axis < InputState.Steer())
			{
				InputState.Steer(axis);
			}
		}
	}

	/// <summary>
	/// Draws only for the touch layout of an active pilot. The sector rect built here is the one
	/// CarControllerMobile tests on the next Update.
	/// </summary>
	public void OnGUI()
	{
		// Skips when the selected index is outside the list, when carPilot is off, or when
		// controlType is not Mobile.
		if (mobileControlSelected >= mobileControls.Count || !carInput.carPilot || controlType != ControlType.Mobile)
		{
			return;
		}
		Color previousColor = GUI.color;
		if (mobileControls[mobileControlSelected].mobileType == MobileType.TouchSteering)
		{
			// Builds the sector in GUI pixels from the fractional pos and size, clamping x and y
			// so the rect fits on screen. On 1024x768 with pos (0.1, 0.5) and size (0.4, 0.5), x =
			// 102.4 (max 614.4), y = 384 (max 384), and the size is 409.6 x 384.
			mobileControls[mobileControlSelected].rTouchStrSector = new Rect(Mathf.Clamp((float)Screen.width * mobileControls[mobileControlSelected].touchSteeringSectorPos.x, 0f, (float)Screen.width - (float)Screen.width * mobileControls[mobileControlSelected].touchSteeringSectorSize.x), Mathf.Clamp((float)Screen.height * mobileControls[mobileControlSelected].touchSteeringSectorPos.y, 0f, (float)Screen.height - (float)Screen.height * mobileControls[mobileControlSelected].touchSteeringSectorSize.y), (float)Screen.width * mobileControls[mobileControlSelected].touchSteeringSectorSize.x, (float)Screen.height * mobileControls[mobileControlSelected].touchSteeringSectorSize.y);
			if (mobileControls[mobileControlSelected].testSector)
			{
				GUI.DrawTexture(mobileControls[mobileControlSelected].rTouchStrSector, mobileControls[mobileControlSelected].touchSteering);
			}
			if (mobileControls[mobileControlSelected].touchSteering != null && mobileControls[mobileControlSelected].wasLastTouchStr)
			{
				// The wheel graphic is centred on the drag start. The first hit is in screen
				// pixels (y up), so pos.y is the graphic's top edge in that space, and
				// Screen.height - pos.y turns it into a GUI top edge.
				mobileControls[mobileControlSelected].touchSteeringPos = new Vector2(mobileControls[mobileControlSelected].touchSteeringFirstHitPos.x - mobileControls[mobileControlSelected].touchSteeringSize.x / 2f, mobileControls[mobileControlSelected].touchSteeringFirstHitPos.y + mobileControls[mobileControlSelected].touchSteeringSize.y / 2f);
				GUI.color = new Color(1f, 1f, 1f, mobileControls[mobileControlSelected].touchSteeringAlpha);
				mobileControls[mobileControlSelected].rTouchStr = new Rect(mobileControls[mobileControlSelected].touchSteeringPos.x, (float)Screen.height - mobileControls[mobileControlSelected].touchSteeringPos.y, mobileControls[mobileControlSelected].touchSteeringSize.x, mobileControls[mobileControlSelected].touchSteeringSize.y);
				// The pivot is the centre of the rect in GUI space.
				Vector2 pivotPoint = new Vector2(mobileControls[mobileControlSelected].touchSteeringPos.x + mobileControls[mobileControlSelected].touchSteeringSize.x / 2f, (float)Screen.height - mobileControls[mobileControlSelected].touchSteeringPos.y + mobileControls[mobileControlSelected].touchSteeringSize.y / 2f);
				// Rotates by the steer actually sent to the car times touchSteeringMaxAngle; 0.5 ×
				// 90 gives 45 degrees.
				GUIUtility.RotateAroundPivot(carInput.steerInput * mobileControls[mobileControlSelected].touchSteeringMaxAngle, pivotPoint);
				GUI.DrawTexture(mobileControls[mobileControlSelected].rTouchStr, mobileControls[mobileControlSelected].touchSteering);
			}
		}
		// Restores the GUI tint for any later GUI drawing.
		GUI.color = previousColor;
	}

	/// <summary>
	/// Exponential smoothing shared by every filtered input. It moves the stored value the fraction
	/// LowPassFilterFactor of the way to the input and returns it. With a factor of 0.0167, a jump
	/// from 0 to 1 reaches about 0.5 after 41 calls; a factor of 1 passes the input straight
	/// through, and 0 freezes the value.
	/// </summary>
	private float LowPassFilterAccelerometer(float input, ref float lowPassValue, float LowPassFilterFactor)
	{
		lowPassValue = Mathf.Lerp(lowPassValue, input, LowPassFilterFactor);
		return lowPassValue;
	}
}
