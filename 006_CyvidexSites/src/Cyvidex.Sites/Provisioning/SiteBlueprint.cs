using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Sites.Provisioning;

/// <summary>The starter site for one organisation kind: its template key and its pages.</summary>
public record SiteBlueprint(string TemplateKey, OrganizationKind Kind, IReadOnlyList<SiteBlueprintPage> Pages);

/// <summary>
/// One page of a tenant's starter site, authored in code. <see cref="PageKey"/> must be one of
/// the known page keys and is validated when the page is initialised, so an unknown key fails fast.
/// The route is free text and not validated.
/// </summary>
public record SiteBlueprintPage
{
    /// <summary>
    /// Ordinal comparison makes keys case-sensitive, so "Home" is rejected. A new page key has to
    /// be added here too.
    /// </summary>
    private static readonly IReadOnlySet<string> KnownPageKeys = new HashSet<string>(
    [
        "home",
        "about",
        "blog",
        "courses",
        "team",
        "contact",
        "legal-imprint",
        "legal-privacy",
        "legal-terms",
        "blog-post",
        "course-detail",
        "team-member",
        "day-pass-start",
        "day-pass-complete",
        "day-pass-cancel",
        "purchase-complete",
        "purchase-cancel",
    ], StringComparer.Ordinal);

    /// <summary>
    /// Starts empty only so the field is non-null before the required init runs.
    /// </summary>
    private readonly string _pageKey = string.Empty;

    public required string PageKey
    {
        get => _pageKey;
        init
        {
            // Runs on every object initializer and with-expression, so no instance can hold an
            // unknown key.
            if (!KnownPageKeys.Contains(value))
            {
                throw new ArgumentException($"'{value}' is not a known SitePageKeys constant.", nameof(PageKey));
            }

            _pageKey = value;
        }
    }

    public required string Route { get; init; }

    public IReadOnlyList<SiteBlockType> Blocks { get; init; } = [];
}
