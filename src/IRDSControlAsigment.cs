/*
 * Groups one player's input setup as plain serializable data: press and release times for
 * throttle, steering, clutch and handbrake, axis and button names, keyboard keys, mobile and raw
 * analogue control settings, and an optional gear-shifter button list. No logic runs here, so the
 * values only matter to code that reads them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable lets Unity store and edit an instance inline inside whatever component holds it.
/// </summary>
[System.Serializable]
public class IRDSControlAsigment
{
    /// <summary>
    /// Times come in press and release pairs; the Traction and veloSteer variants are separate
    /// settings with their own defaults.
    /// </summary>
    public float throttleTime = 1;
    public float throttleTimeTraction = 10;
    public float throttleReleaseTime = 0.5f;
    public float throttleReleaseTimeTraction = 0.1f;
    public float steerTime = 1.2f;
    public float veloSteerTime = 0.1f;
    public float steerReleaseTime = 0.6f;
    public float veloSteerReleaseTime = 0;
    public float steerCorrectionFactor = 4;

    public IRDSPlayerControls.ControlType controlType;

    /// <summary>
    /// Axis and button names are plain strings, and several pairs share a default name, so one
    /// input entry can serve both the analogue and the button setting.
    /// </summary>
    public string steeringAxis="Horizontal";
    public string steeringButtonLeft = "Horizontal";
    public string steeringButtonRight = "Horizontal";
    public string throttleAxis="Vertical1";
    public string throttleButton = "Vertical1";
    public string brakeAxis="Vertical2";
    public string brakeButton = "Vertical2";
    public bool overrideThrottleAxis = false;
    public bool overrideBrakeAxis = false;
    public string shiftUpButton = "ShiftUp";
    public string shiftDownButton = "ShiftDown";
    public string handbrakeButton = "Jump";
    public string clutchAxis = "Clutch";
    public string clutchButton = "Clutch";

    /// <summary>
    /// Keyboard settings stored as KeyCode values; by default throttle, brake and steering sit on
    /// the arrow keys.
    /// </summary>
    public KeyCode throttleKey = KeyCode.UpArrow; 
    public KeyCode altThrottleKey = KeyCode.LeftShift;
    public KeyCode brakesKey = KeyCode.DownArrow;
    public KeyCode leftKey = KeyCode.LeftArrow;
    public KeyCode rightKey = KeyCode.RightArrow;
    public KeyCode handbrakeKey = KeyCode.Space;
    public KeyCode shiftUpKey = KeyCode.A;
    public KeyCode shiftDownKey = KeyCode.Z;
    public KeyCode clutchKey = KeyCode.S;


    public float clutchTime = 1;
    public float clutchReleaseTime = 0.5f;

    public float handbrakeTime = 1;
    public float handbrakeReleaseTime = 1;

    public int mobileControlSelected;
    /// <summary>
    /// Created inline so a new settings object starts with an empty list rather than null; the
    /// selection index is a separate int.
    /// </summary>
    public List<IRDSPlayerControls.IRDSMobileControlers> mobileControls = new List<IRDSPlayerControls.IRDSMobileControlers>();



   

    //engine
    public KeyCode startEngineKey = KeyCode.Q;
    [SerializeField]
    public IRDSPlayerControls.IRDSAnalogueRawInputs steerRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
    [SerializeField]
    public IRDSPlayerControls.IRDSAnalogueRawInputs throttleRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
    [SerializeField]
    public IRDSPlayerControls.IRDSAnalogueRawInputs brakeRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
    [SerializeField]
    public IRDSPlayerControls.IRDSAnalogueRawInputs clutchRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();

    public bool useGearShifter = false;
    /// <summary>
    /// Also starts empty; useGearShifter is an independent flag, so filling this list does not
    /// switch it on.
    /// </summary>
    public List<string> gearShifterButtons = new List<string>();
    public bool useCarInputControls;

    public string startEngineButton = "StartEngine";

    public KeyCode nitroKey = KeyCode.LeftControl;
    public string nitroButton = "Nitro";

    public KeyCode activateSirenKey = KeyCode.E;
    public string activateSirenButton = "Siren";


}
