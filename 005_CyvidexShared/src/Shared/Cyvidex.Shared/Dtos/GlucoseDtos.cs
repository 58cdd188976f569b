using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Latest glucose snapshot a sharer exposes to one grant (cross-app).</summary>
public record SharedGlucoseSummaryDto(
    Guid OwnerUserId,
    string OwnerDisplayName,
    DateTimeOffset? LatestAt,
    int? LatestValueMgPerDl,
    int ReadingCount,
    PlanSharePermission Permission);

/// <summary>Glucose renders in canonical mg/dL; derive the other unit for display.</summary>
public static class GlucoseDisplay
{
    private const double MgPerDlPerMmol = 18.0156;

    /// <summary>
    /// Rounds to one decimal with midpoint-to-even, e.g. 100 / 18.0156 = 5.55 → 5.6.
    /// </summary>
    public static double ToMmolPerL(int mgPerDl) =>
        Math.Round(mgPerDl / MgPerDlPerMmol, 1);

    /// <summary>
    /// "0.0" keeps the trailing zero: 90 gives "5.0 mmol/L".
    /// </summary>
    public static string Format(int mgPerDl, bool useMmol) =>
        useMmol ? $"{ToMmolPerL(mgPerDl):0.0} mmol/L" : $"{mgPerDl} mg/dL";
}
