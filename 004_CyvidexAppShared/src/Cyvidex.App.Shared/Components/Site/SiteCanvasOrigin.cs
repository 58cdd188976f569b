using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Resolves the per-site PUBLIC canvas origin from plain IConfiguration keys
/// supplied by the caller.
///
/// Config key <c>Sites:CanvasOriginTemplate</c>: a template containing the literal
/// <c>{slug}</c> placeholder, e.g. <c>https://{slug}.cyvidex.site</c>. When
/// absent/blank the built-in default <c>https://{slug}.cyvidex.site</c> is used.
/// Overridable per-host so staging/dev can point at their own edge without a code change.
/// </summary>
public static class SiteCanvasOrigin
{
    /// <summary>Production default template.</summary>
    public const string DefaultTemplate = "https://{slug}.cyvidex.site";

    /// <summary>Literal placeholder the template must contain.</summary>
    public const string SlugPlaceholder = "{slug}";

    /// <summary>Configuration key (IConfiguration) read by the canvas.</summary>
    public const string ConfigKey = "Sites:CanvasOriginTemplate";

    /// <summary>
    /// The raw, unsubstituted canvas origin template: the configured
    /// <c>Sites:CanvasOriginTemplate</c> (must contain <c>{slug}</c>), or the
    /// <see cref="DefaultTemplate"/> (<c>https://{slug}.cyvidex.site</c>) when unset.
    /// A configured value that does NOT contain the <c>{slug}</c> placeholder would
    /// silently render the public canvas pointed at a literal host; that is treated as
    /// a misconfiguration and falls back to the default template (logged when a logger
    /// is supplied). The result always still contains the <c>{slug}</c> placeholder.
    /// </summary>
    public static string ResolveTemplate(IConfiguration configuration, ILogger? logger = null)
    {
        var configured = configuration[ConfigKey];

        // Whitespace-only values count as unset.
        if (string.IsNullOrWhiteSpace(configured))
        {
            return DefaultTemplate;
        }

        // The match is ordinal, so a differently cased placeholder such as "{SLUG}" counts as
        // missing.
        if (!configured.Contains(SlugPlaceholder, StringComparison.Ordinal))
        {
            if (logger is not null)
            {
                logger.LogWarning(
                    "SiteCanvasOrigin: {ConfigKey} ('{Template}') does not contain the {{slug}} placeholder; " +
                    "falling back to {DefaultTemplate}.",
                    ConfigKey, configured, DefaultTemplate);
            }

            return DefaultTemplate;
        }

        return configured;
    }

    /// <summary>
    /// Resolved per-site base URL with no trailing slash, e.g.
    /// <c>https://my-site.cyvidex.site</c> (default) or an overridden host such as
    /// <c>https://my-site.staging.cyvidex.site</c>.
    /// </summary>
    public static string BaseUrlFor(IConfiguration configuration, string slug, ILogger? logger = null)
    {
        return ResolveTemplate(configuration, logger)
            .Replace(SlugPlaceholder, slug, StringComparison.Ordinal)
            .TrimEnd('/');
    }

    /// <summary>
    /// A CanvasUrl stored as a RELATIVE path is resolved against the per-site
    /// canvas origin. An absolute value is passed through unchanged.
    /// A relative value with no resolvable base, or a blank value, is passed
    /// through unchanged too.
    /// </summary>
    public static string ToAbsolute(string? relativeOrAbsoluteUrl, string? siteBaseUrl)
    {
        if (string.IsNullOrWhiteSpace(relativeOrAbsoluteUrl))
        {
            // Null or blank input is returned as given, null included.
            return relativeOrAbsoluteUrl!;
        }

        if (string.IsNullOrWhiteSpace(siteBaseUrl))
        {
            return relativeOrAbsoluteUrl;
        }

        // .NET on Unix parses a rooted path such as "/img/a.png" as an absolute file URI, so that
        // case is treated as relative here. A protocol-relative "//host/x" still passes through
        // unchanged.
        if (Uri.TryCreate(relativeOrAbsoluteUrl, UriKind.Absolute, out var absolute)
            && !(absolute.IsFile && relativeOrAbsoluteUrl.StartsWith('/') && !relativeOrAbsoluteUrl.StartsWith("//", StringComparison.Ordinal)))
        {
            return relativeOrAbsoluteUrl;
        }

        return siteBaseUrl.TrimEnd('/') + "/" + relativeOrAbsoluteUrl.TrimStart('/');
    }
}
