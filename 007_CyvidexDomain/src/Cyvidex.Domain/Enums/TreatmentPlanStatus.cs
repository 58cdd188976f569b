namespace Cyvidex.Domain.Enums;

/// <summary>
/// Treatment plan states, from Active at zero to Cancelled at three.
/// </summary>
public enum TreatmentPlanStatus
{
    Active,
    Paused,
    Completed,
    Cancelled,
}
