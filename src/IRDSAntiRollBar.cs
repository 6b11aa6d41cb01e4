/*
 * Each physics step couples two wheels by applying equal and opposite suspension forces in
 * proportion to their compression difference.
 */
using UnityEngine;

public class IRDSAntiRollBar : MonoBehaviour
{
    public IRDSWheel leftWheel;
    public IRDSWheel rightWheel;

    public float stiffness = 6000.0f;

    public float GetCoefficient()
    {
        return stiffness;
    }

    public void SetCoefficient(float Value)
    {
        this.stiffness = Value;
    }
    
    void FixedUpdate()
    {
        // Left 0.1, right 0.05, stiffness 6000: diff 300, so left gets +300 and right gets -300.
        float diff = (leftWheel.Compression - rightWheel.Compression) * this.stiffness;
        leftWheel.SuspensionOffsetForce = diff;
        rightWheel.SuspensionOffsetForce = -diff;
    }
}
