/*
 * Holds, for one obstacle in range, its index, its neighbours' indices, free-space flags, two
 * weights and an IRDSCarControllerAI reference.
 */
using UnityEngine;

public struct IRDSobstaclesInRange
{
    public int obstacleIndex;
    public int obstacleToLeftIndex;
    public int obstacleToRightIndex;
    public bool freeSpaceOnRight;
    public bool freeSpaceOnLeft;

    public float distanceWeight;
    public float sideWeight;

    public IRDSCarControllerAI vars;
}
