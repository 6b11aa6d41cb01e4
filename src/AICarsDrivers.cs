/*
 * Two serializable data classes describe AI cars for the inspector: one entry per car names a car
 * and driver, sets a grid number and color, and carries a DriversSettings block. Most tuning
 * values in DriversSettings come as a pair of fields ending in Min and Max that bound one
 * quantity. Neither class has any methods, so all behaviour lives in whatever reads these fields,
 * and the values shown are only the defaults that fresh instances get.
 */
using UnityEngine;

[System.Serializable]
public class AICarsDrivers
{
    public string car;
    public string driverName;
    public int gridPosNumber;
    /// <summary>
    /// Defaults to white, so an entry added without picking a color still gets a visible value.
    /// </summary>
    public Color carColor = Color.white;
    /// <summary>
    /// Created with the entry, so a fresh entry never has a null settings block and starts with the
    /// defaults below.
    /// </summary>
    public DriversSettings driverSettings = new DriversSettings();
    public bool useOwnSettings;
    public bool showSettings;

}


/// <summary>
/// Holds only fields with default values; nothing here checks that each Min is at or below its Max,
/// so the inspector can store reversed pairs.
/// </summary>
[System.Serializable]
public class DriversSettings
{
    public float humanErrorMin;
    public float humanErrorMax;
    public float AggressivenessOnBrakeMin = 1;
    public float AggressivenessOnBrakeMax = 1.2f;
    public float speedSteeringFactorMin = 2;
    public float speedSteeringFactorMax = 3.5f;
    public float LOOKAHEAD_FACTORMin = 1;
    /// <summary>
    /// Min and Max share the same default here, so this pair collapses to the single value 1 unless
    /// edited.
    /// </summary>
    public float LOOKAHEAD_FACTORMax = 1;
    /// <summary>
    /// Unlike its neighbours, this is a single value with no Min/Max pair.
    /// </summary>
    public float LookAheadConst = 10;
    public float CorneringSpeedFactorMin = 1.5f;
    public float CorneringSpeedFactorMax = 1.6f;
    public float maxDriftAngleMin = 0.8f;
    public float maxDriftAngleMax = 5;
    public float driftingThrotleFactorMin = 0.3f;
    public float driftingThrotleFactorMax = 0.5f;
    public float steeringDriftFactorMin = 0.1f;
    public float steeringDriftFactorMax = 0.35f;
    public float sideAvoidingFactorMin = 1;
    public float sideAvoidingFactorMax = 1;
    public float collisionSideFactorMin = 1;
    public float collisionSideFactorMax = 1;
    public float overtakeFactorMin = 1;
    public float overtakeFactorMax = 1;
    /// <summary>
    /// This range spans zero, from -3 up to +1, so it can hold a negative or a positive difference.
    /// </summary>
    public float overtakeSpeedDiferenceMin = -3;
    public float overtakeSpeedDiferenceMax = +1;
    /// <summary>
    /// These four fields nest the pattern: one Min/Max pair bounds the lower end and a second pair
    /// bounds the upper end, overlapping at 0.03 with these defaults.
    /// </summary>
    public float overtakeOffsetIncrementMinMin = 0.015f;
    public float overtakeOffsetIncrementMinMax = 0.03f;
    public float overtakeOffsetIncrementMaxMin = 0.03f;
    public float overtakeOffsetIncrementMaxMax = 0.035f;
    public float backToLineIncrementMin = 0.01f;
    public float backToLineIncrementMax = 0.012f;
    public float shifFactorMin = 0.35f;
    public float shifFactorMax = 0.55f;
    public float shiftUpFactorMin = 0.95f;
    public float shiftUpFactorMax = 0.95f;
    public float tyrechangePorcentageMin = 0.1f;
    public float tyrechangePorcentageMax = 0.25f;
    public float fuelloadPorcentageMin = 0.1f;
    public float fuelloadPorcentageMax = 0.25f;
    public float FullAccelMaringMin = 1;
    public float FullAccelMaringMax = 2;
    public float frontCollDistMin = 50;
    public float frontCollDistMax = 100;
    public float backCollDistMin = 25;
    public float backCollDistMax = 50;
    public float sideMarginMin = 0.2f;
    public float sideMarginMax = 0.3f;
    public float heightMarginMin = 5;
    public float heightMarginMax = 10;
    public float LENGTH_MARGINMin = 0.5f;
    public float LENGTH_MARGINMax = 1;
    public float SIDE_MARGINMin = 0.2f;
    public float SIDE_MARGINMax = 0.25f;
    public float offTrackThrottleMulpilierMin = 1;
    public float offTrackThrottleMulpilierMax = 1;
    public float jumpThrottleMulpilierMin = 1;
    public float jumpThrottleMulpilierMax = 1;
    public float jumpThrottleTimeMin = 0.5f;
    public float jumpThrottleTimeMax = 0.5f;
    /// <summary>
    /// Symmetric around zero by default, from -25 to +25.
    /// </summary>
    public float trgtDistFromPlayerMin = -25;
    public float trgtDistFromPlayerMax = 25;
    public float trgtDistPlayerThresholdMin = 25;
    public float trgtDistPlayerThresholdMax = 50;
    public float minAgressOnBrkDACMin = 0.5f;
    public float minAgressOnBrkDACMax = 0.8f;
    public float maxAgressOnBrkDACMin = 1f;
    public float maxAgressOnBrkDACMax = 2f;
    public float minCornerSpdFctrDACMin = 0.8f;
    public float minCornerSpdFctrDACMax = 1.1f;
    public float maxCornerSpdFctrDACMin = 1.5f;
    public float maxCornerSpdFctrDACMax = 2f;
    /// <summary>
    /// Default choice comes from an enum declared on IRDSCarControllerAI.
    /// </summary>
    public IRDSCarControllerAI.SubTrackChooseModes subTrackChoosedMode = IRDSCarControllerAI.SubTrackChooseModes.Fastest;

}
