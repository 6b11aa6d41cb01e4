/*
 * Holds one player's setup as a serializable plain class that Unity can store inside other
 * objects' serialized fields. It covers the name, the chosen car and its colours, assist toggles,
 * tcl, abs, esc and steerHelp values with enable flags, camera preference, grid slot and control
 * assignments. It has no methods.
 */
using System;
using UnityEngine;

[System.Serializable]
public class IRDSOtherPlayers
{
	public string 	playerName;
	public string 	selectedCar = "";
	public Color32[]	selectedCarColor;
	public bool     controlDigital;
	public bool 	automaticGearShifting;
	public bool 	automaticClutch = true;
	public bool 	startEngineOnStart = true;
	public bool 	pitsAutoPilot;
	public bool 	autoSteering;
	public bool 	autoBrake;
	public bool 	autoThrottle;
	public string 	preferredCameraView = "";
	public int gridPosNumber;
	public bool imACop;

	public bool enableTCL = true;
	public float tcl = 0.45f;
	public float tclMinSpd = 1f;

	public bool enableABS = true;
	public float abs = 0.4f;
	
	public bool enableESC = true;
	public float esc = 1f;
	public bool enableSteerHelp = true;
	public float steerHelp = 0.01f;
	
	[UnityEngine.SerializeField]
	public IRDSControlAsigment controlAsigments;

}
