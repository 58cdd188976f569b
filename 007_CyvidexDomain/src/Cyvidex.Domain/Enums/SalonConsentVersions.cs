namespace Cyvidex.Domain.Enums;

/// <summary>The versions of the salon consent text a member sees. A signature
/// is matched to the version it acknowledged, so reworded consent text ships
/// under a new version and never back-applies to an earlier signature.</summary>
public static class SalonConsentVersions
{
    /// <summary>The current body of <see cref="SalonConsentType.Treatment" />
    /// consent.</summary>
    public const string TreatmentVersion = "treatment-v1";

    /// <summary>The current body of <see cref="SalonConsentType.PatchTest" />
    /// consent.</summary>
    public const string PatchTestVersion = "patchtest-v1";

    /// <returns>The current body version for a consent <paramref name="type" />.</returns>
    public static string VersionFor(SalonConsentType type) => type switch
    {
        SalonConsentType.Treatment => TreatmentVersion,
        SalonConsentType.PatchTest => PatchTestVersion,
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };
}
