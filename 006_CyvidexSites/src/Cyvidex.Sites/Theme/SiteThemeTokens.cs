namespace Cyvidex.Sites.Theme;

/// <summary>
/// Compiled view of a tenant's theme settings: the colour palette plus
/// every supporting scale.
/// </summary>
public record SiteThemePalette(
    string Primary,
    string Secondary,
    string Accent,
    string Background,
    string Surface,
    string Text,
    string TextMuted,
    string Border);

public record SiteThemeFonts(
    string Heading,
    string Body);

/// <summary>
/// This is a plain data holder with no range checks, so pixel sizes and the ratio must be validated
/// before a value reaches it.
/// </summary>
public record SiteThemeScale(
    int BaseFontPx,
    double ScaleRatio,
    int RadiusPx,
    int SpacingUnitPx,
    int ContainerMaxPx);
