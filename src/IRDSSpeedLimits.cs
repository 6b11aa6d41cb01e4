/*
 * Stores a speed limit key, value and hill radius, and marks the object in the editor with a
 * gizmo.
 */
using UnityEngine;

public class IRDSSpeedLimits : MonoBehaviour
{
    public int SpeedLimitKey;
    public int SpeedLimitValue;
    public float HillRadius = float.MaxValue;


    public float getHillRadius()
    {
        return HillRadius;
    }

    void OnDrawGizmosSelected()
    {
        // The cube is skipped when the direct parent is named TrackCenter.
        if (transform.parent == null || transform.parent.name != "TrackCenter")
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawCube(transform.position, Vector3.one);
        }
    }
}
