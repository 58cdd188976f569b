using System.Globalization;

namespace Cyvidex.App.Shared.Versioning;

/// <summary>
/// Compares version strings that may be null, blank or malformed. It never throws for those inputs
/// and answers false whenever it cannot decide.
/// </summary>
public static class AppVersionUpdate
{
    /// <summary>
    /// True when the Cyvidex web API has been updated to a release strictly newer than the running
    /// web client — used to prompt a hard refresh onto the new build. Compares <b>release
    /// precedence</b> (semver), not just triples: <c>1.0.0</c> &gt; <c>1.0.0-beta.1</c>
    /// &gt; <c>0.9.9</c>, with <c>+build metadata</c> ignored on both sides. An unparseable value on
    /// either side yields <b>false</b> — a best-effort prompt must never nag on a non-semver/dev value.
    /// </summary>
    public static bool WebRefreshNeeded(string? running, string? currentRelease)
    {
        // Build metadata is cut off before comparing, so "1.2.0+41" against "1.2.0+42" is equal
        // and gives false. A value starting with '+' becomes empty and also gives false.
        var a = Core(running); var b = Core(currentRelease);
        if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b)) return false;
        // The argument order matters: the server release is the candidate and the running client
        // is the baseline. Equal versions or an older server give false.
        return IsStrictlyNewer(b, a);
    }

    // candidate > baseline by semver precedence; anything unparseable → false (no nagging).
    private static bool IsStrictlyNewer(string candidate, string baseline)
    {
        if (!TryParseSemVer(candidate, out var c) || !TryParseSemVer(baseline, out var b)) return false;
        return ComparePrecedence(c, b) > 0;
    }

    private static bool TryParseSemVer(string v, out SemVer result)
    {
        result = default;
        // Only the first '-' splits core from pre-release, so hyphens inside identifiers survive:
        // "1.0.0-rc-2" gives the identifier "rc-2".
        var dash = v.IndexOf('-');
        var core = dash >= 0 ? v[..dash] : v;
        var pre = dash >= 0 ? v[(dash + 1)..] : string.Empty;

        var parts = core.Split('.');
        var nums = new int[3];
        // Missing core parts stay 0, so "2" compares as 2.0.0. Signs, spaces and empty parts fail
        // to parse. Parts after the third are not examined.
        for (var i = 0; i < 3; i++)
            if (i < parts.Length && !int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out nums[i]))
                return false;
        var pres = pre.Length == 0 ? [] : pre.Split('.');

        result = new SemVer(nums[0], nums[1], nums[2], pres);
        return true;
    }

    private static int ComparePrecedence(SemVer a, SemVer b)
    {
        if (a.Major != b.Major) return a.Major.CompareTo(b.Major);
        if (a.Minor != b.Minor) return a.Minor.CompareTo(b.Minor);
        if (a.Patch != b.Patch) return a.Patch.CompareTo(b.Patch);

        var aPre = a.Pre.Length != 0; var bPre = b.Pre.Length != 0;
        if (!aPre && !bPre) return 0;          // equal precedence (build metadata stripped)
        if (!aPre) return 1;                   // release > pre-release
        if (!bPre) return -1;

        // Both pre-release: compare dot-separated identifiers left-to-right.
        for (var i = 0; i < Math.Min(a.Pre.Length, b.Pre.Length); i++)
        {
            var c = CompareIdentifier(a.Pre[i], b.Pre[i]);
            if (c != 0) return c;
        }
        // When all shared identifiers match, the shorter list ranks lower: 1.0.0-alpha <
        // 1.0.0-alpha.1.
        return a.Pre.Length.CompareTo(b.Pre.Length); // fewer identifiers = lower
    }

    private static int CompareIdentifier(string x, string y)
    {
        var xNum = int.TryParse(x, NumberStyles.None, CultureInfo.InvariantCulture, out var xn);
        var yNum = int.TryParse(y, NumberStyles.None, CultureInfo.InvariantCulture, out var yn);
        if (xNum && yNum) return xn.CompareTo(yn);
        if (xNum) return -1;       // numeric < alphanumeric
        if (yNum) return 1;
        // Ordinal comparison ranks uppercase before lowercase, so "Beta" < "alpha".
        return string.CompareOrdinal(x, y);
    }

    private static string? Core(string? raw)
        => string.IsNullOrWhiteSpace(raw) ? null : raw.Split('+')[0].Trim();

    /// <summary>A parsed semantic version — core triple plus its dot-separated pre-release identifiers.</summary>
    private readonly record struct SemVer(int Major, int Minor, int Patch, string[] Pre);
}
