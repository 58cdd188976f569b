namespace Cyvidex.Domain.Enums;

/// <summary>
/// Limb site of a blood pressure reading, with Unknown as the zero default.
/// </summary>
public enum BloodPressureMeasurementLocation
{
    Unknown,
    LeftWrist,
    RightWrist,
    LeftUpperArm,
    RightUpperArm,
}
