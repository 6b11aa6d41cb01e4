/*
 * Declares only the two units a digital odometer can use, KPH and MPH.
 */
using UnityEngine;

public class IRDSCarGUI : MonoBehaviour
{
	public enum DigitalOdometerType { KPH, MPH }
}
