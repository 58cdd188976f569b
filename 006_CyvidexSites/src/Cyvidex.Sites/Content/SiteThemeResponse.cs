/*
 * Bundles a SiteTheme with an IsThemed flag in one immutable record.
 */
using Cyvidex.Sites.Theme;

namespace Cyvidex.Sites.Content;

public sealed record SiteThemeResponse(bool IsThemed, SiteTheme Theme);
