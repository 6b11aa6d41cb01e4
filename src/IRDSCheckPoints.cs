/*
 * Holds per-checkpoint settings as inspector fields; the component has no behaviour of its own.
 */
using UnityEngine;

public class IRDSCheckPoints : MonoBehaviour
{
    public int myCheckPointNumber;
    public BoxCollider thisCollider;//collider of the checkpoint activator
	public GameObject checkPointModel;
    public int myCheckPointWaypoint;
    public float checkPointExtraTime = 25;
}
