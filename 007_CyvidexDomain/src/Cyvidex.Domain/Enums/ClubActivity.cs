namespace Cyvidex.Domain.Enums;

/// <summary>
/// Sport activity kinds for clubs, implicitly numbered from Football at zero.
/// </summary>
public enum ClubActivity
{
    Football,
    Tennis,
    Running,
    Swimming,
    Cycling,
    Basketball,
    Volleyball,
    Fitness,
    MartialArts,
}
