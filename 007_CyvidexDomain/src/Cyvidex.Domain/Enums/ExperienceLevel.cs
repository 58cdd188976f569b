/*
 * Training experience levels in order: Beginner 0, Intermediate 1, Advanced 2.
 */
namespace Cyvidex.Domain.Enums;

public enum ExperienceLevel
{
    Beginner,
    Intermediate,
    Advanced,
}
