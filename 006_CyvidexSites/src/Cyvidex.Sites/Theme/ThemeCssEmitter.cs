using System.Text.RegularExpressions;

namespace Cyvidex.Sites.Theme;

/// <summary>
/// Translates a <see cref="SiteTheme"/> into an injection-safe CSS variable block.
/// Every interpolated value is validated against a strict allow-list BEFORE it
/// reaches the output string — never raw-concatenated.
/// </summary>
public static partial class ThemeCssEmitter
{
    /// <summary>
    /// Returns a <c>:root{...}</c> CSS block for the theme. A <c>null</c> theme yields
    /// <see cref="string.Empty"/>. A missing sub-object (Palette/Fonts/Scale) or an invalid
    /// value throws <see cref="InvalidThemeException"/>.
    /// </summary>
    public static string Emit(SiteTheme? theme)
    {
        // A missing theme is allowed and yields no block. A theme with a missing section is an
        // error.
        if (theme is null)
        {
            return string.Empty;
        }

        // Every field is validated before the builder is created, so a failure throws without
        // producing partial CSS. The check order decides which error is reported first.
        var palette = theme.Palette;
        if (palette is null)
        {
            throw new InvalidThemeException("theme.palette is required.");
        }

        ValidateColor(nameof(SiteThemePalette.Primary), palette.Primary);
        ValidateColor(nameof(SiteThemePalette.Secondary), palette.Secondary);
        ValidateColor(nameof(SiteThemePalette.Accent), palette.Accent);
        ValidateColor(nameof(SiteThemePalette.Background), palette.Background);
        ValidateColor(nameof(SiteThemePalette.Surface), palette.Surface);
        ValidateColor(nameof(SiteThemePalette.Text), palette.Text);
        ValidateColor(nameof(SiteThemePalette.TextMuted), palette.TextMuted);
        ValidateColor(nameof(SiteThemePalette.Border), palette.Border);

        var fonts = theme.Fonts;
        if (fonts is null)
        {
            throw new InvalidThemeException("theme.fonts is required.");
        }

        ValidateFont(nameof(SiteThemeFonts.Heading), fonts.Heading);
        ValidateFont(nameof(SiteThemeFonts.Body), fonts.Body);

        var scale = theme.Scale;
        if (scale is null)
        {
            throw new InvalidThemeException("theme.scale is required.");
        }

        var sb = new System.Text.StringBuilder();
        sb.Append(":root{");

        // Colours — both the raw hex and the RGB triplet so components can use either
        // var(--primary-color) or rgba(var(--primary-color-rgb), .1). ToRgbTriplet cannot throw
        // here because ValidateColor has already confirmed the hex is well formed.
        sb.Append("--primary-color:").Append(palette.Primary).Append(';');
        sb.Append("--primary-color-rgb:").Append(ToRgbTriplet(palette.Primary)).Append(';');
        sb.Append("--secondary-color:").Append(palette.Secondary).Append(';');
        sb.Append("--secondary-color-rgb:").Append(ToRgbTriplet(palette.Secondary)).Append(';');
        sb.Append("--x-accent:").Append(palette.Accent).Append(';');
        sb.Append("--x-background:").Append(palette.Background).Append(';');
        sb.Append("--x-surface:").Append(palette.Surface).Append(';');
        sb.Append("--x-ink:").Append(palette.Text).Append(';');
        sb.Append("--x-ink-muted:").Append(palette.TextMuted).Append(';');
        sb.Append("--x-border:").Append(palette.Border).Append(';');

        // Fonts — already allow-list validated above.
        sb.Append("--x-font-heading:").Append(fonts.Heading).Append(';');
        sb.Append("--x-font-body:").Append(fonts.Body).Append(';');

        // Scale — numbers only (ratios format with the invariant culture; decimal separators safe).
        sb.Append("--x-font-base-px:").Append(scale.BaseFontPx).Append("px;");
        // Invariant culture keeps 1.25 as "1.25". A comma-decimal culture would write "1,25" and
        // break the value.
        sb.Append("--x-scale-ratio:").Append(scale.ScaleRatio.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(';');
        sb.Append("--x-radius:").Append(scale.RadiusPx).Append("px;");
        sb.Append("--x-space:").Append(scale.SpacingUnitPx).Append("px;");
        sb.Append("--x-container:").Append(scale.ContainerMaxPx).Append("px;");

        sb.Append('}');
        return sb.ToString();
    }

    private static void ValidateColor(string fieldName, string? value)
    {
        // Null is rejected here as well, and the message quotes the value as given.
        if (value is null || !HexColorRegex().IsMatch(value))
        {
            throw new InvalidThemeException($"'{fieldName}' is not a valid hex colour: '{value}'.");
        }
    }

    private static void ValidateFont(string fieldName, string? value)
    {
        if (value is null || !FontAllowList.IsAllowed(value))
        {
            throw new InvalidThemeException($"'{fieldName}' is not on the font allow-list: '{value}'.");
        }
    }

    private static string ToRgbTriplet(string hex)
    {
        // Drops the leading '#', which ValidateColor has already required.
        var digits = hex[1..];

        (int r, int g, int b) = digits.Length switch
        {
            3 or 4 => (
                Convert(new string(digits[0], 2)),
                Convert(new string(digits[1], 2)),
                Convert(new string(digits[2], 2))),
            6 or 8 => (
                Convert(digits[..2]),
                Convert(digits.Substring(2, 2)),
                Convert(digits.Substring(4, 2))),
            _ => throw new InvalidThemeException($"Cannot derive an RGB triplet from '{hex}'.")
        };

        // Base-16 parsing accepts either letter case, matching the regex.
        static int Convert(string pair) => System.Convert.ToInt32(pair, 16);

        // Numbers only — this string is interpolated into CSS and must never carry a
        // caller-controlled character.
        return $"{r}, {g}, {b}";
    }

    /// <summary>
    /// Anchored at both ends, so trailing text such as a semicolon or brace fails the match. Only
    /// 3, 6 or 8 digits pass.
    /// </summary>
    [GeneratedRegex("^#(?:[0-9a-fA-F]{3}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8})$")]
    private static partial Regex HexColorRegex();
}
