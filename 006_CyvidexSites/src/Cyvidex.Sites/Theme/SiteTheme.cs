namespace Cyvidex.Sites.Theme;

/// <summary>Typed contract for the theme JSON.</summary>
public record SiteTheme(SiteThemePalette Palette, SiteThemeFonts Fonts, SiteThemeScale Scale);
