/*
 * Unity component that only holds marker-placement settings in public fields, which Unity
 * serializes and shows in the Inspector; the methods read or overwrite three of them without
 * checks.
 */
using UnityEngine;

public class IRDSPlaceMarkers : MonoBehaviour
{
    public int LastMarker = 0;
    public float MinHeight = 0.0f;
    public float MaxHeight = 0.0f;
    public float HeightOffset = 0.0f;
    public bool StaticHeight = false;
    public bool RandomHeight = false;
    public Vector3 Offset = Vector3.zero;

    // Getter for lastMarker
    public int GetLastMarker()
    {
        return LastMarker;
    }

    // Setter for lastMarker
    public void SetLastMarker(int marker)
    {
        // Any int is stored as given, including negatives; nothing is validated.
        LastMarker = marker;
    }

    // Getter for staticHeight
    public bool GetStaticHeight()
    {
        return this.StaticHeight;
    }

    // Setter for staticHeight
    public void SetStaticHeight(bool StaticHeight)
    {
        // The parameter shares the field's name, so this. is required; without it, the parameter
        // would be assigned to itself.
        this.StaticHeight = StaticHeight;
    }

    // Getter for randomHeight
    public bool GetRandomHeight()
    {
        return this.RandomHeight;
    }

    // Setter for randomHeight
    public void SetRandomHeight(bool RandomHeight)
    {
        this.RandomHeight = RandomHeight;
    }
}
