using MudBlazor;

namespace Cyvidex.App.Shared.Theming;

/// <summary>
/// Cyvidex MudBlazor theme, built on the brand colours:
///   Blue #4295d1 · Pink #ec008c · Yellow #fff200 · Green #00a651 · Teal #285b6e
///
/// Primary   = Blue (header chrome, CTAs, identity); dark mode lifts it to a
///             softer #6BB6E0 so it remains legible on dark surfaces.
/// Secondary = Pink for accents.
/// Tertiary  = Green, Info = Blue, Success = Green,
/// Warning   = gold in light mode, yellow with dark text in dark mode, Error = red.
/// App bar, headings and sidebar text use the brand teal in light mode.
/// </summary>
public static class CyvidexTheme
{
    private const string BrandBlue  = "#4295d1";   // Blue
    private const string BrandPink  = "#ec008c";   // Pink
    private const string BrandYellow= "#fff200";   // Yellow
    private const string BrandGreen = "#00a651";   // Green
    private const string BrandTeal  = "#285b6e";   // Teal

    // === Light mode ===
    // Primary = Blue, Secondary = Pink.
    // Status roles share the same hue family for visual continuity.
    private const string PrimaryLight   = "#4295d1";  // Blue
    private const string SecondaryLight = "#ec008c";  // Pink
    private const string TertiaryLight  = "#00a651";  // Green
    private const string InfoLight      = "#4295d1";  // Blue
    private const string SuccessLight   = "#00a651";  // Green
    private const string WarningLight   = "#d4a800";  // dark gold
    private const string ErrorLight     = "#d32f2f";

    /// <summary>
    /// The page background sits just below the pure-white surface, so white cards show faintly
    /// against the page.
    /// </summary>
    private const string BackgroundLight     = "#FAFAFA";
    private const string SurfaceLight        = "#FFFFFF";
    /// <summary>
    /// OrgKindTheme.FallbackLight repeats this teal so that an organisation with no kind matches
    /// the app bar. Change both together.
    /// </summary>
    private const string AppbarLight         = "#285b6e";  // Brand teal
    private const string TextPrimaryLight    = "#285b6e";  // Brand teal — headings + body
    private const string TextSecondaryLight  = "#607D8B";
    private const string DrawerBgLight       = "#FFFFFF";
    private const string DrawerTextLight     = "#285b6e";  // Brand teal — sidebar nav text

    // === Dark mode ===
    // Primary = Blue (lifted to #6BB6E0 for legibility), Secondary = Pink.
    // Status roles share the same hue family for consistency in dark mode.
    private const string PrimaryDark         = "#6BB6E0";  // Blue lifted
    private const string SecondaryDark       = "#FF4FA8";  // Pink
    private const string TertiaryDark        = "#4BC07C";  // Green lifted
    private const string InfoDark            = "#6BB6E0";  // Blue lifted
    private const string SuccessDark         = "#4BC07C";  // Green lifted
    private const string WarningDark         = "#FFE54C";
    /// <summary>
    /// A pale yellow warning fill needs dark text on top of it. This overrides the contrast text
    /// MudBlazor would otherwise use for Warning.
    /// </summary>
    private const string WarningContrastDark = "#1A1A1A";  // near-black on yellow
    private const string ErrorDark           = "#EF5350";

    /// <summary>
    /// The dark grounds get lighter as they move up the layers: page #0E1F25, then drawer #122830,
    /// then card surface #163240, then app bar #1A3F4F. Keep that order so each layer still stands
    /// out from the one beneath it.
    /// </summary>
    private const string BackgroundDark      = "#0E1F25";  // Dark ground
    private const string SurfaceDark         = "#163240";  // Card surface
    /// <summary>
    /// OrgKindTheme.FallbackDark repeats this value so that a missing organisation kind matches the
    /// dark app bar. Change both together.
    /// </summary>
    private const string AppbarDark          = "#1A3F4F";  // Brand teal lifted — appbar pops above the body
    private const string TextPrimaryDark     = "#E0F1F5";
    private const string TextSecondaryDark   = "#9CB5BD";
    private const string DrawerBgDark        = "#122830";  // between the ground and the appbar
    private const string DrawerTextDark      = "#E0F1F5";  // stark sidebar text

    /// <summary>
    /// Shared type scale — Quicksand everywhere. Body keeps MudBlazor's 1rem baseline;
    /// headings step up sharply for visual hierarchy. H1 reserved for hero banners.
    /// </summary>
    private static Typography SharedTypography() => new()
    {
        Default = new DefaultTypography
        {
            FontFamily = ["Quicksand", "Helvetica Neue", "Helvetica", "Arial", "sans-serif"],
            FontWeight = "500",
        },
        H1 = new H1Typography
        {
            FontSize   = "3.5rem",
            FontWeight = "700",
            LineHeight = "1.1",
        },
        H2 = new H2Typography
        {
            FontSize   = "3rem",
            FontWeight = "700",
            LineHeight = "1.1",
        },
        H3 = new H3Typography
        {
            FontSize   = "2.25rem",
            FontWeight = "700",
            LineHeight = "1.15",
        },
        H4 = new H4Typography
        {
            FontSize   = "1.75rem",
            FontWeight = "700",
        },
        H5 = new H5Typography
        {
            FontSize   = "1.25rem",
            FontWeight = "600",
        },
        H6 = new H6Typography
        {
            FontSize   = "1.0625rem",
            FontWeight = "600",
        },
        Button = new ButtonTypography
        {
            FontWeight    = "600",
            TextTransform = "none",
        },
    };

    /// <summary>
    /// Rounded corners shared across both modes.
    /// 20px radius is a deliberate softening from MudBlazor's default 4px.
    /// </summary>
    private static LayoutProperties SharedLayout() => new()
    {
        DefaultBorderRadius = "20px",
    };

    /// <summary>
    /// This theme sets only PaletteLight, so its dark palette stays at MudBlazor's defaults. Light
    /// and Dark each call SharedTypography() and SharedLayout(), so each theme gets its own
    /// instances rather than sharing one object.
    /// </summary>
    public static MudTheme Light { get; } = new()
    {
        PaletteLight = new PaletteLight
        {
            Primary             = PrimaryLight,    // Blue
            Secondary           = SecondaryLight,  // Pink
            Tertiary            = TertiaryLight,   // Green
            Info                = InfoLight,
            Success             = SuccessLight,
            Warning             = WarningLight,
            Error               = ErrorLight,
            Background          = BackgroundLight,
            Surface             = SurfaceLight,
            AppbarBackground    = AppbarLight,
            TextPrimary         = TextPrimaryLight,
            TextSecondary       = TextSecondaryLight,
            DrawerBackground    = DrawerBgLight,
            DrawerText          = DrawerTextLight,
        },
        Typography       = SharedTypography(),
        LayoutProperties = SharedLayout(),
    };

    /// <summary>
    /// This theme sets only PaletteDark. It differs from Light in colours only, because type scale
    /// and corner radius come from the same builders.
    /// </summary>
    public static MudTheme Dark { get; } = new()
    {
        PaletteDark = new PaletteDark
        {
            Primary            = PrimaryDark,    // Blue lifted
            Secondary          = SecondaryDark,  // Pink
            Tertiary           = TertiaryDark,   // Green lifted
            Info               = InfoDark,
            Success            = SuccessDark,
            Warning            = WarningDark,
            WarningContrastText = WarningContrastDark,
            Error              = ErrorDark,
            Background         = BackgroundDark,
            Surface            = SurfaceDark,
            AppbarBackground   = AppbarDark,
            TextPrimary        = TextPrimaryDark,
            TextSecondary      = TextSecondaryDark,
            DrawerBackground   = DrawerBgDark,
            DrawerText         = DrawerTextDark,
        },
        Typography       = SharedTypography(),
        LayoutProperties = SharedLayout(),
    };
}
