/*
 * Precomputes, once at start, where each HUD dial and bar sits on screen, storing the results in
 * the carHud settings. Each value is the screen size minus the element's size scaled to the screen
 * width.
 */
using UnityEngine;

public class IRDSPerCarGUI : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before Start runs, since every step reads and writes it.
	/// </summary>
	public IRDSCarHUDSettings carHud;
	public bool useGlobalCarHUD = true;

	public void Start()
	{
		// calculate screen position values for gfx 
		carHud.proportionalSize = (float)Screen.width / 1500.0f;

		carHud.rpmBarDialscreenWidth = Screen.width - carHud.dialRpmWidth * carHud.proportionalSize;
		carHud.rpmBarDialscreenHeight = Screen.height - carHud.dialRpmHeight * carHud.proportionalSize;

		carHud.rpmGaugeDialscreenWidth = Screen.width - carHud.dialAcceloWidth * carHud.proportionalSize;
		carHud.rpmGaugeDialscreenHeight = Screen.height - carHud.dialAcceloHeight * carHud.proportionalSize;

		carHud.turboGaugeDialscreenWidth = Screen.width - carHud.dialTurboWidth * carHud.proportionalSize;
		carHud.turboGaugeDialscreenHeight = Screen.height - carHud.dialTurboHeight * carHud.proportionalSize;

		carHud.speedGaugeDialscreenWidth = Screen.width - carHud.dialSpeedoWidth * carHud.proportionalSize;
		carHud.speedGaugeDialscreenHeight = Screen.height - carHud.dialSpeedoHeight * carHud.proportionalSize;

		carHud.fuelBarDialscreenWidth = Screen.width - carHud.dialFuelWidth * carHud.proportionalSize;
		carHud.fuelBarDialscreenHeight = Screen.height - carHud.dialFuelHeight * carHud.proportionalSize;

		carHud.fuelGaugeDialscreenWidth = Screen.width - carHud.dialFuelGaugeWidth * carHud.proportionalSize;
		carHud.fuelGaugeDialscreenHeight = Screen.height - carHud.dialFuelGaugeHeight * carHud.proportionalSize;
		// Tire values are set only when a texture is assigned, because its pixel size sets the
		// offset.
		if (carHud.tireTexture)
		{
			carHud.tireScreenWidth = Screen.width - carHud.tireTexture.width * carHud.tireSize * carHud.proportionalSize;
			carHud.tireScreenHeight = Screen.height - carHud.tireTexture.height * carHud.tireSize * carHud.proportionalSize;
		}
		// Gear and digital speed keep the raw screen size, with no scaled offset.
		carHud.gearScreenWidth = Screen.width;
		carHud.gearScreenHeight = Screen.height;

		carHud.digitalSpeedScreenWidth = Screen.width;
		carHud.digitalSpeedScreenHeight = Screen.height;
	}
}
