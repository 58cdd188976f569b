namespace Cyvidex.Domain.Enums;

/// <summary>
/// Muscle groups, from FullBody at zero to Core at eight.
/// </summary>
public enum MuscleGroup
{
    FullBody,
    Quadriceps,
    Hamstrings,
    Glutes,
    Back,
    Chest,
    Shoulders,
    Arms,
    Core,
}
