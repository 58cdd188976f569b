namespace Cyvidex.Domain.Enums;

/// <summary>
/// Workout states, from Planned at zero to Abandoned at three.
/// </summary>
public enum WorkoutStatus
{
    Planned,
    InProgress,
    Completed,
    Abandoned,
}
