using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Theming;

/// <summary>
/// The chart data palette: the <b>organization's own accent colour first</b>, then four fixed
/// complement colours. Backed by <see cref="OrgKindTheme"/> for the accent, so the palette and the
/// chrome colour per organisation can never disagree about what "the brand colour" is.
/// </summary>
public static class ChartPalette
{
    /// <summary>The four complement colours used after the organization's accent colour.</summary>
    public static readonly IReadOnlyList<string> Secondary = ["#c0401f", "#de505b", "#995cd0", "#5e53cd"];

    /// <summary>
    /// Returns the full colour array with the organization's accent at index 0 (the primary
    /// segment), followed by the four complement colours. The accent comes from
    /// <see cref="OrgKindTheme.Resolve"/>, which lifts it until it clears WCAG AA Large against
    /// the page ground of the current mode.
    /// </summary>
    public static string[] Build(OrganizationKind? kind, bool isDark)
    {
        // The accent has already been lifted to clear 3:1 against this mode's page ground. The
        // four complement colours are used as they are, whatever the mode.
        var brand = OrgKindTheme.Resolve(kind, isDark);
        // Always five entries. The collection expression builds a new array on each call, so a
        // caller can change it without affecting Secondary.
        return [brand.Accent, .. Secondary];
    }
}
