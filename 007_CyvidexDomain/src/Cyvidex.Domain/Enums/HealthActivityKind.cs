namespace Cyvidex.Domain.Enums;

/// <summary>
/// Health activity kinds: Exercise, Sleep and Mindfulness, numbered 0 to 2.
/// </summary>
public enum HealthActivityKind
{
    Exercise,
    Sleep,
    Mindfulness,
}
