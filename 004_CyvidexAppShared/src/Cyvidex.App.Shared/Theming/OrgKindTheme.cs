using System.Globalization;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Theming;

/// <summary>The result of resolving an organisation's colours for the current brightness —
/// background, foreground (contrast-passing), logo rendering, accent and achieved contrast ratio.</summary>
public readonly record struct OrgKindColors(
    string Background,
    string Foreground,
    bool WhiteLogo,
    string Accent,
    double ContrastRatio);

/// <summary>
/// The organisation chrome palette: each organisation root (<c>organizations.kind</c>) carries a
/// light-mode background and a dark-mode background, and the client resolves a contrast-safe
/// foreground (white or near-black ink) for each at runtime.
///
/// The background is nudged until its best foreground clears WCAG AA normal-body contrast; the
/// accent is derived from the unadjusted organisation colour and lifted only as far as needed to
/// clear WCAG AA Large against the page ground of the current mode. A null or unknown kind falls
/// back to the app bar teal of the matching mode.
/// </summary>
public static class OrgKindTheme
{
    /// <summary>"#ffffff" — the white foreground.</summary>
    public const string White = "#ffffff";
    /// <summary>"#0c1f27" — the near-black the rule resolves dark text to (not pure black).</summary>
    public const string Ink = "#0c1f27";
    /// <summary>WCAG AA normal-body contrast threshold — any chrome text resolved against an org colour clears 4.5:1.</summary>
    public const double WcagAaNormal = 4.5;
    /// <summary>WCAG AA large-text / UI-component contrast threshold — org colours as fill/accent on a neutral ground (charts, badges, focus rings).</summary>
    public const double WcagAaLarge = 3.0;
    /// <summary>Chrome colour for a null/unknown org kind — matches the light theme's app bar teal.</summary>
    private const string FallbackLight = "#285b6e";
    /// <summary>Dark-mode fallback for a null/unknown org kind — matches the dark theme's app bar.</summary>
    private const string FallbackDark = "#1A3F4F";
    /// <summary>The page ground the accent is checked against in light mode.</summary>
    public const string LightBase = "#eaf1f3";
    /// <summary>The page ground the accent is checked against in dark mode.</summary>
    public const string DarkBase = "#0a1519";

    /// <summary>Light-mode backgrounds per organisation kind.</summary>
    private static readonly IReadOnlyDictionary<OrganizationKind, string> LightBackgrounds =
        new Dictionary<OrganizationKind, string>
        {
            [OrganizationKind.CampCassowary] = "#00a651",
            [OrganizationKind.Investments]   = "#4495d1",
            [OrganizationKind.Main]          = "#ec008c",
            [OrganizationKind.Mih]           = "#b5179e",
            [OrganizationKind.Schools]       = "#d9a441",
            [OrganizationKind.Training]      = "#e6c700",
            [OrganizationKind.Turismo]       = "#5f7fa3",
        };

    /// <summary>Dark-mode backgrounds per organisation kind.</summary>
    private static readonly IReadOnlyDictionary<OrganizationKind, string> DarkBackgrounds =
        new Dictionary<OrganizationKind, string>
        {
            [OrganizationKind.CampCassowary] = "#00703a",
            [OrganizationKind.Investments]   = "#2f6a99",
            [OrganizationKind.Main]          = "#a80063",
            [OrganizationKind.Mih]           = "#7d0f6d",
            [OrganizationKind.Schools]       = "#8a6420",
            [OrganizationKind.Training]      = "#8f7c00",
            [OrganizationKind.Turismo]       = "#3d5771",
        };

    /// <summary>
    /// Resolves the chrome colours for an organisation root and render mode. A null or unknown kind
    /// resolves to the brightness-matched fallback so the chrome is never empty.
    /// </summary>
    public static OrgKindColors Resolve(OrganizationKind? kind, bool isDark)
    {
        var backgrounds = isDark ? DarkBackgrounds : LightBackgrounds;
        var background = kind is not null && backgrounds.TryGetValue(kind.Value, out var hex)
            ? hex
            : isDark ? FallbackDark : FallbackLight;

        // Text is composed onto the background, so nudge it toward the best foreground until the
        // pair clears WCAG AA normal (4.5:1).
        var chrome = EnsureTextContrast(background, WcagAaNormal);

        // The ratio is measured against the adjusted chrome, not the raw organisation colour. It
        // is therefore always at least 4.5 unless the walk fell back to a pole.
        var (palette, ratio) = BestForeground(chrome);
        var foreground = palette;

        // Accent/fill colour: taken from the unadjusted organisation colour and lifted only as far
        // as needed to clear WCAG AA Large (3:1) against the page ground of this mode.
        var white = palette == White;
        // The accent starts from the raw background, not the chrome. The accent and the chrome can
        // therefore end up as different hexes for the same kind.
        var accent = EnsureContrastAgainst(background, isDark ? DarkBase : LightBase, WcagAaLarge);

        // WhiteLogo follows the chosen text colour, so the logo and the text always pick the same
        // pole.
        return new OrgKindColors(chrome, foreground, white, accent, ratio);
    }

    /// <summary>
    /// The bare organisation hex for a kind + mode — WITHOUT the text-contrast adjustment
    /// <see cref="Resolve"/> applies for chrome. A null or unknown kind resolves to the
    /// brightness-matched fallback.
    /// </summary>
    public static string BrandHex(OrganizationKind? kind, bool isDark)
    {
        var backgrounds = isDark ? DarkBackgrounds : LightBackgrounds;
        return kind is not null && backgrounds.TryGetValue(kind.Value, out var hex)
            ? hex
            : (isDark ? FallbackDark : FallbackLight);
    }

    /// <summary>White-or-ink foreground with the higher contrast ratio against the background.</summary>
    public static (string Foreground, double Ratio) BestForeground(string backgroundHex)
    {
        var blackRatio = ContrastRatio(backgroundHex, White);
        var inkRatio = ContrastRatio(backgroundHex, Ink);
        // A tie goes to White.
        return blackRatio >= inkRatio ? (White, blackRatio) : (Ink, inkRatio);
    }

    /// <summary>
    /// CSS filter rendering the transparent logo in the org's foreground colour: white for dark
    /// backgrounds, black for light. White is reached exactly with
    /// <c>brightness(0) invert(1)</c>; black is <c>brightness(0)</c>.
    /// </summary>
    public static string LogoFilter(OrgKindColors colors)
        => colors.WhiteLogo ? "brightness(0) invert(1)" : "brightness(0)";

    /// <summary>WCAG contrast ratio between two hex colours, in [1, 21].</summary>
    public static double ContrastRatio(string hexA, string hexB)
    {
        var la = RelativeLuminance(hexA);
        var lb = RelativeLuminance(hexB);
        // Putting the brighter value on top makes the result independent of argument order and
        // never below 1. White against black gives (1 + 0.05) / (0 + 0.05) = 21.
        var (lighter, darker) = la >= lb ? (la, lb) : (lb, la);
        return (lighter + 0.05) / (darker + 0.05);
    }

    /// <summary>WCAG relative luminance of a hex colour, in [0, 1].</summary>
    public static double RelativeLuminance(string hex)
    {
        static double Linearise(byte channel)
        {
            var c = channel / 255.0;
            // This is the sRGB transfer curve. Low channels are linear and the rest follow the 2.4
            // power, so channel 255 gives 1.0 and channel 0 gives 0.
            return c <= 0.03928 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }

        var (r, g, b) = ParseHex(hex);
        // Green carries most of the weight. A pure green therefore counts as far brighter than a
        // pure blue at the same channel value.
        return 0.2126 * Linearise(r) + 0.7152 * Linearise(g) + 0.0722 * Linearise(b);
    }

    /// <summary>
    /// Guarantee WCAG contrast <paramref name="target"/> for the best foreground composed at full
    /// opacity on this ground by nudging the ground away from that foreground until it clears.
    /// Returns the ground unchanged when the pair already passes.
    /// </summary>
    public static string EnsureTextContrast(string hex, double target)
    {
        var (foreground, current) = BestForeground(hex);
        if (current >= target) return hex;
        // Dark-on-light never passes by lightening the ground, so the ground is always moved away
        // from the text colour.
        var pole = foreground == White ? 0 : 255; // knock a light ground down / lift a dark ground up
        return WalkToward(hex, pole, candidate => ContrastRatio(candidate, foreground) >= target);
    }

    /// <summary>
    /// Guarantee the org colour used as an <b>accent / focus / indicator</b> clears
    /// <paramref name="target"/> against the given neutral ground. The colour keeps its hue and is
    /// moved away from the ground in 2% steps, stopping as soon as the target holds, so a colour
    /// that already clears is returned unchanged and a failing one gets only the minimum lift.
    /// </summary>
    /// <param name="hex">The org's accent hex.</param>
    /// <param name="groundHex">The ground the accent must read against (<see cref="LightBase"/> or <see cref="DarkBase"/>).</param>
    /// <param name="target">The WCAG threshold, e.g. <see cref="WcagAaLarge"/>.</param>
    /// <returns>The accent colour, moved only as much as needed to clear <paramref name="target"/> against <paramref name="groundHex"/>.</returns>
    public static string EnsureContrastAgainst(string hex, string groundHex, double target)
    {
        if (ContrastRatio(hex, groundHex) >= target) return hex;
        // Grounds with luminance above 0.18 count as light. LightBase falls well above that and
        // DarkBase well below.
        var pole = RelativeLuminance(groundHex) > 0.18 ? 0 : 255; // move away from the ground: a light ground pushes toward black, a dark ground toward white
        return WalkToward(hex, pole, candidate => ContrastRatio(candidate, groundHex) >= target);
    }

    /// <summary>
    /// Walk a colour toward a luminance pole in 2% steps and return the first candidate that
    /// satisfies <paramref name="satisfied"/> — the minimum change — falling back to the pole
    /// itself when no step reaches the target.
    /// </summary>
    private static string WalkToward(string hex, int pole, Func<string, bool> satisfied)
    {
        // Clamp guards the rounded blend against leaving the byte range. For example, from 200
        // toward 0 at t = 0.02 gives round(196.0) = 196.
        static byte Blend(byte from, int to, double t) => (byte)Math.Clamp(Math.Round(from * (1 - t) + to * t), 0, 255);

        var (r0, g0, b0) = ParseHex(hex);
        // At most 50 candidates are tried, each 2% closer to the pole. The first one that passes
        // wins, so the change is the smallest this grid allows.
        for (var t = 0.02; t <= 1.0; t += 0.02)
        {
            // Invariant culture and x2 give lowercase two-digit hex, such as "#0a1519", which
            // ParseHex reads back.
            var candidate = string.Create(CultureInfo.InvariantCulture, $"#{Blend(r0, pole, t):x2}{Blend(g0, pole, t):x2}{Blend(b0, pole, t):x2}");
            if (satisfied(candidate)) return candidate;
        }
        // Pure black or white is returned without checking the predicate.
        return pole == 0 ? "#000000" : White; // no step reached the target — fall back to the pole
    }

    private static (byte R, byte G, byte B) ParseHex(string hex)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(hex);
        // Every leading '#' is removed and the '#' is optional. Exactly six digits must remain, so
        // "#fff" shorthand is rejected. A non-hex digit makes byte.Parse throw FormatException.
        var value = hex.AsSpan().TrimStart('#');
        if (value.Length != 6)
            throw new ArgumentException($"Expected a 6-digit hex colour such as '#00a651'; got '{hex}'.", nameof(hex));

        return (
            byte.Parse(value[..2], NumberStyles.HexNumber, CultureInfo.InvariantCulture),
            byte.Parse(value.Slice(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
            byte.Parse(value[4..], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
    }
}
