/*
 * Holds the starter-site definitions as static data. BuildAll runs once, on first use of the
 * class, gathers the seven per-vertical blueprints and indexes them by Kind so that Get can look
 * one up. The page factories below build pages that several verticals share. Each call returns a
 * new SiteBlueprintPage whose PageKey is checked against the known keys as it is set.
 */
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Sites.Provisioning;

/// <summary>
/// The full starter-site content for each vertical, authored as data.
/// </summary>
public static partial class SiteBlueprints
{
    /// <summary>
    /// Paths for the top-level pages. The shared page factories below write the same paths as
    /// string literals, so changing a constant here does not change those pages.
    /// </summary>
    private const string HomeRoute = "/";
    private const string AboutRoute = "/About";
    private const string TeamRoute = "/Team";
    private const string ContactRoute = "/Contact";
    private const string CoursesRoute = "/Courses";
    private const string BlogRoute = "/Blog";
    private const string ImprintRoute = "/Imprint";
    private const string PrivacyRoute = "/Privacy";
    private const string TermsRoute = "/TermsOfService";

    /// <summary>One entry per vertical, keyed by <see cref="OrganizationKind"/> for lookup.</summary>
    public static IReadOnlyDictionary<OrganizationKind, SiteBlueprint> All { get; } = BuildAll();

    /// <summary>
    /// A kind that BuildAll did not produce throws KeyNotFoundException; there is no fallback
    /// blueprint.
    /// </summary>
    public static SiteBlueprint Get(OrganizationKind kind) => All[kind];

    /// <summary>
    /// ToDictionary throws if two builders return the same Kind. Because this runs while the static
    /// property is being initialised, that failure surfaces as a TypeInitializationException the
    /// first time the class is used.
    /// </summary>
    private static IReadOnlyDictionary<OrganizationKind, SiteBlueprint> BuildAll() =>
        new[]
            {
                BuildGym(),
                BuildPractice(),
                BuildClub(),
                BuildPersonalTrainer(),
                BuildSpa(),
                BuildHairSalon(),
                BuildBeautySalon(),
            }
            .ToDictionary(b => b.Kind);

    /// <summary>
    /// A PageKey outside the known set throws ArgumentException here, as the page is constructed,
    /// so a typo fails when the blueprints are built rather than later.
    /// </summary>
    private static SiteBlueprintPage TeamPage() => new()
    {
        PageKey = "team",
        Route = "/Team",
        Blocks = [SiteBlockType.Team],
    };

    /// <summary>
    /// The {id} segment is plain text; nothing in this class interprets or checks it.
    /// </summary>
    private static SiteBlueprintPage TeamMemberPage() => new()
    {
        PageKey = "team-member",
        Route = "/Team/{id}",
        Blocks = [SiteBlockType.TeamMemberDetails, SiteBlockType.CtaSection],
    };

    private static SiteBlueprintPage BlogPage() => new()
    {
        PageKey = "blog",
        Route = "/Blog",
        Blocks = [SiteBlockType.BlogList, SiteBlockType.NewsletterSignup],
    };

    private static SiteBlueprintPage BlogPostPage() => new()
    {
        PageKey = "blog-post",
        Route = "/Blog/{id}",
        Blocks = [SiteBlockType.BlogPost, SiteBlockType.NewsletterSignup],
    };

    private static SiteBlueprintPage CourseDetailPage() => new()
    {
        PageKey = "course-detail",
        Route = "/Courses/{id}",
        Blocks = [SiteBlockType.CourseDetail],
    };

    private static SiteBlueprintPage LegalImprint() => new()
    {
        PageKey = "legal-imprint",
        Route = "/Imprint",
        Blocks = [SiteBlockType.LegalText],
    };

    private static SiteBlueprintPage LegalPrivacy() => new()
    {
        PageKey = "legal-privacy",
        Route = "/Privacy",
        Blocks = [SiteBlockType.LegalText],
    };

    private static SiteBlueprintPage LegalTerms() => new()
    {
        PageKey = "legal-terms",
        Route = "/TermsOfService",
        Blocks = [SiteBlockType.LegalText],
    };

    /// <summary>
    /// The day-pass routes are lowercase and hyphenated, unlike the other pages' paths.
    /// </summary>
    private static SiteBlueprintPage DayPassStartPage() => new()
    {
        PageKey = "day-pass-start",
        Route = "/day-pass/start",
        Blocks = [SiteBlockType.DayPassCheckout],
    };

    private static SiteBlueprintPage DayPassCompletePage() => new()
    {
        PageKey = "day-pass-complete",
        Route = "/day-pass/complete",
        Blocks = [SiteBlockType.DayPassComplete],
    };

    private static SiteBlueprintPage DayPassCancelPage() => new()
    {
        PageKey = "day-pass-cancel",
        Route = "/day-pass/cancel",
        Blocks = [SiteBlockType.DayPassCancel],
    };

    // Shared purchase success/cancel pages.
    private static SiteBlueprintPage PurchaseCompletePage() => new()
    {
        PageKey = "purchase-complete",
        Route = "/Purchase/Complete",
        Blocks = [SiteBlockType.PurchaseComplete],
    };

    private static SiteBlueprintPage PurchaseCancelPage() => new()
    {
        PageKey = "purchase-cancel",
        Route = "/Purchase/Cancel",
        Blocks = [SiteBlockType.PurchaseCancel],
    };
}
