/*
 * Computes the WCAG contrast ratio between two hex colors. TryFromHex parses each string to RGB
 * bytes, and RelativeLuminance converts the sRGB channels to linear light and weights them.
 * TryContrastRatio combines the two luminances, or returns null if either color fails to parse.
 */
namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// WCAG 2.x contrast math.
/// </summary>
internal static class SiteContrastMath
{
    /// <summary>WCAG AA minimum for normal body text.</summary>
    public const double MinContrastNormalText = 4.5;

    public static bool TryFromHex(string? hex, out (byte R, byte G, byte B) rgb)
    {
        rgb = default;
        if (string.IsNullOrWhiteSpace(hex))
            return false;

        var h = hex!.TrimStart('#');
        // Short three-digit forms double each digit, so #0F8 becomes 00FF88. Eight-digit values
        // keep only their first six digits, and any other length is rejected.
        if (h.Length == 3)
            h = string.Concat(h.Select(c => new string(c, 2)));
        if (h.Length == 8)
            h = h[..6];
        if (h.Length != 6)
            return false;
        if (!byte.TryParse(h[..2], System.Globalization.NumberStyles.HexNumber, null, out var r)
            || !byte.TryParse(h.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out var g)
            || !byte.TryParse(h.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out var b))
            return false;
        rgb = (r, g, b);
        return true;
    }

    private static double RelativeLuminance((byte R, byte G, byte B) rgb)
    {
        static double Linear(byte c)
        {
            var x = c / 255d;
            return x <= 0.03928 ? x / 12.92 : Math.Pow((x + 0.055) / 1.055, 2.4);
        }

        var r = Linear(rgb.R);
        var g = Linear(rgb.G);
        var b = Linear(rgb.B);
        return 0.2126 * r + 0.7152 * g + 0.0722 * b;
    }

    /// <summary>Contrast ratio of two hex colors (e.g. <c>#RRGGBB</c>), or null when either is invalid.</summary>
    public static double? TryContrastRatio(string? hexA, string? hexB)
    {
        if (!TryFromHex(hexA, out var a) || !TryFromHex(hexB, out var b))
            return null;

        var L1 = RelativeLuminance(a);
        var L2 = RelativeLuminance(b);
        var (high, low) = L1 >= L2 ? (L1, L2) : (L2, L1);
        // The brighter luminance goes on top, so the ratio is never below 1. Adding 0.05 to both
        // keeps it finite for pure black, so the range is 1 for equal luminances up to 21 for
        // white on black (1.05 / 0.05).
        return (high + 0.05) / (low + 0.05);
    }
}
