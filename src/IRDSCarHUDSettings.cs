/*
 * Plain serializable data for a car's HUD, with no methods: dial and tire sizes set beforehand,
 * and the screen width and height of each gauge plus a proportional size, which other code fills
 * in and reads.
 */
using UnityEngine;

[System.Serializable]
public class IRDSCarHUDSettings
{
	//dial sizes, in pixels of a 1500 pixels wide screen
	public float dialRpmWidth;
	public float dialRpmHeight;
	public float dialAcceloWidth;
	public float dialAcceloHeight;
	public float dialTurboWidth;
	public float dialTurboHeight;
	public float dialSpeedoWidth;
	public float dialSpeedoHeight;
	public float dialFuelWidth;
	public float dialFuelHeight;
	public float dialFuelGaugeWidth;
	public float dialFuelGaugeHeight;
	/// <summary>
	/// tireSize starts at 1, while every other number here starts at 0.
	/// </summary>
	public float tireSize = 1;
	public Texture tireTexture;

	//screen positions, calculated by IRDSPerCarGUI
	public float proportionalSize;
	public float rpmBarDialscreenWidth;
	public float rpmBarDialscreenHeight;
	public float rpmGaugeDialscreenWidth;
	public float rpmGaugeDialscreenHeight;
	public float turboGaugeDialscreenWidth;
	public float turboGaugeDialscreenHeight;
	public float speedGaugeDialscreenWidth;
	public float speedGaugeDialscreenHeight;
	public float fuelBarDialscreenWidth;
	public float fuelBarDialscreenHeight;
	public float fuelGaugeDialscreenWidth;
	public float fuelGaugeDialscreenHeight;
	public float tireScreenWidth;
	public float tireScreenHeight;
	public float gearScreenWidth;
	public float gearScreenHeight;
	public float digitalSpeedScreenWidth;
	public float digitalSpeedScreenHeight;
}
