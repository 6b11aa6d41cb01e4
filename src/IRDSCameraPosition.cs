/*
 * Caches this object's starting local offset and its root, then each frame places it over the root
 * at that height offset, as long as Distance is nonzero. Most public tuning fields are not read
 * here; four of them are exposed again through properties.
 */
using UnityEngine;

public class IRDSCameraPosition : MonoBehaviour
{
    public float Height;
    public float HeightDamping;
    public float RotationDamping;
    public float Distance;
    public float sidesDamping;
    public bool getRotationFromWaypoints;
    public Vector3 distanceSides = Vector3.zero;
    public int fieldOfView = 50;
    public int minFieldOfView = 55;
    public int maxFieldOfView = 72;
    public float fieldOfViewChangeSpeedMultiplier = 1;

    private Vector3 originalPos;
    private Transform rootTransform;
    private Transform myTransform;

    void Start()
    {
        // Captured once, so any later change to the local position does not move the height
        // offset.
        originalPos = transform.localPosition;
        rootTransform = transform.root;
        myTransform = transform;
    }

    void Update()
    {
        // When Distance is zero, the position is left alone.
        if (Distance != 0)
        {
            // Root at (10, 2, 5) with an original local y of 1.5 gives (10, 3.5, 5); the root's
            // rotation is ignored.
            myTransform.position = new Vector3(rootTransform.position.x, rootTransform.position.y + originalPos.y, rootTransform.position.z);
        }
    }

    /// <summary>
    /// These properties read and write the matching public fields directly.
    /// </summary>
    public float height_
    {
        get { return this.Height; }
        set { this.Height = value; }
    }

    public float heightDamping_
    {
        get { return this.HeightDamping; }
        set { this.HeightDamping = value; }
    }

    public float rotationDamping_
    {
        get { return this.RotationDamping; }
        set { this.RotationDamping = value; }
    }

    public float distance_
    {
        get { return this.Distance; }
        set { this.Distance = value; }
    }
}
