using UnityEngine;

public class IRDSMarker : MonoBehaviour
{
	public float controlPoint1;//stire how much should the control point travel along waypoint direction
	public float controlPoint2;
	public bool bothControlPoints;//mirror control point 1 to md1
	public bool bothOffsets;
	public Vector2 offset1 = Vector2.zero;
	public Vector2 offset2 = Vector2.zero;
	/// <summary>
	/// Defaults to -1, which is never a valid list index.
	/// </summary>
	public int subtrackIndex = -1;
	public Quaternion backwardsDir = Quaternion.identity;
}
