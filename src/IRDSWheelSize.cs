/*
 * In the scene view, draws a yellow wire sphere whose radius is the IRDSWheel component's Radius.
 */
using UnityEngine;

public class IRDSWheelSize : MonoBehaviour {
	
	void OnDrawGizmos() {
		Gizmos.color=Color.yellow;
		Gizmos.DrawWireSphere(transform.position, transform.GetComponent<IRDSWheel>().Radius);		
	}
}
