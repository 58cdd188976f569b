/*
 * Defines the starter site for each organization vertical as a template key, an organization kind
 * and an ordered list of pages. Each page comes from Page, which pairs a page key and route with
 * the block types it starts with, in the order given. AboutPage, CoursesPage and ContactPage keep
 * those pages the same wherever they appear, and AboutPage takes extra blocks per vertical. Spa,
 * hair salon and beauty salon all go through Salon. Among these builders, only the gym gets the
 * day-pass pages.
 */
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Sites.Provisioning;

/// <summary>The starter site of each vertical: which pages it opens with and the blocks on each.</summary>
public static partial class SiteBlueprints
{
    /// <summary>
    /// The gym home page starts with eight blocks, Banner first and Partner last. Its About page
    /// becomes Breadcrumbs, About, Reasons, Gallery, Video.
    /// </summary>
    private static SiteBlueprint BuildGym() => new("gym", OrganizationKind.Gym,
    [
        Page(SitePageKeys.Home, HomeRoute, SiteBlockType.Banner, SiteBlockType.AboutIntro, SiteBlockType.Features,
            SiteBlockType.Counter, SiteBlockType.Courses, SiteBlockType.Pricing, SiteBlockType.CustomerQuote, SiteBlockType.Partner),
        AboutPage(SiteBlockType.Reasons, SiteBlockType.Gallery, SiteBlockType.Video),
        CoursesPage(),
        CourseDetailPage(),
        TeamPage(),
        TeamMemberPage(),
        BlogPage(),
        BlogPostPage(),
        ContactPage(),
        LegalImprint(), LegalPrivacy(), LegalTerms(),
        DayPassStartPage(), DayPassCompletePage(), DayPassCancelPage(),
        PurchaseCompletePage(), PurchaseCancelPage(),
    ]);

    /// <summary>
    /// Practice has no courses pages, and its home page carries TeamList in place of the counter,
    /// courses and pricing blocks.
    /// </summary>
    private static SiteBlueprint BuildPractice() => new("practice", OrganizationKind.Practice,
    [
        Page(SitePageKeys.Home, HomeRoute, SiteBlockType.Banner, SiteBlockType.AboutIntro, SiteBlockType.Features,
            SiteBlockType.TeamList, SiteBlockType.CustomerQuote),
        AboutPage(SiteBlockType.Reasons),
        TeamPage(),
        TeamMemberPage(),
        BlogPage(),
        BlogPostPage(),
        ContactPage(),
        LegalImprint(), LegalPrivacy(), LegalTerms(),
        PurchaseCompletePage(), PurchaseCancelPage(),
    ]);

    /// <summary>
    /// Club keeps the courses pages like the gym but has no day-pass pages, and its home page shows
    /// Gallery instead of CustomerQuote.
    /// </summary>
    private static SiteBlueprint BuildClub() => new("club", OrganizationKind.Club,
    [
        Page(SitePageKeys.Home, HomeRoute, SiteBlockType.Banner, SiteBlockType.AboutIntro, SiteBlockType.Features,
            SiteBlockType.Counter, SiteBlockType.Pricing, SiteBlockType.Gallery, SiteBlockType.Partner),
        AboutPage(SiteBlockType.Reasons, SiteBlockType.Video),
        CoursesPage(),
        CourseDetailPage(),
        TeamPage(),
        TeamMemberPage(),
        BlogPage(),
        BlogPostPage(),
        ContactPage(),
        LegalImprint(), LegalPrivacy(), LegalTerms(),
        PurchaseCompletePage(), PurchaseCancelPage(),
    ]);

    /// <summary>
    /// Personal trainer has neither courses nor team pages, which leaves ten pages in all.
    /// </summary>
    private static SiteBlueprint BuildPersonalTrainer() => new("personal-trainer", OrganizationKind.PersonalTrainer,
    [
        Page(SitePageKeys.Home, HomeRoute, SiteBlockType.Banner, SiteBlockType.AboutIntro, SiteBlockType.Features,
            SiteBlockType.Pricing, SiteBlockType.CustomerQuote),
        AboutPage(SiteBlockType.Reasons, SiteBlockType.Gallery),
        BlogPage(),
        BlogPostPage(),
        ContactPage(),
        LegalImprint(), LegalPrivacy(), LegalTerms(),
        PurchaseCompletePage(), PurchaseCancelPage(),
    ]);

    /// <summary>
    /// These three differ only in template key and organization kind.
    /// </summary>
    private static SiteBlueprint BuildSpa() => Salon("spa", OrganizationKind.Spa);

    private static SiteBlueprint BuildHairSalon() => Salon("hair-salon", OrganizationKind.HairSalon);

    private static SiteBlueprint BuildBeautySalon() => Salon("beauty-salon", OrganizationKind.BeautySalon);

    private static SiteBlueprint Salon(string templateKey, OrganizationKind kind) => new(templateKey, kind,
    [
        Page(SitePageKeys.Home, HomeRoute, SiteBlockType.Banner, SiteBlockType.AboutIntro, SiteBlockType.Features,
            SiteBlockType.Pricing, SiteBlockType.Gallery, SiteBlockType.CustomerQuote),
        AboutPage(SiteBlockType.Reasons),
        TeamPage(),
        TeamMemberPage(),
        BlogPage(),
        BlogPostPage(),
        ContactPage(),
        LegalImprint(), LegalPrivacy(), LegalTerms(),
        PurchaseCompletePage(), PurchaseCancelPage(),
    ]);

    /// <summary>
    /// Breadcrumbs and About always come first, so AboutPage(SiteBlockType.Reasons) gives
    /// Breadcrumbs, About, Reasons.
    /// </summary>
    private static SiteBlueprintPage AboutPage(params SiteBlockType[] more) =>
        Page(SitePageKeys.About, AboutRoute, [SiteBlockType.Breadcrumbs, SiteBlockType.About, .. more]);

    /// <summary>
    /// Takes no arguments, so every vertical with a courses page gets the same three blocks.
    /// </summary>
    private static SiteBlueprintPage CoursesPage() =>
        Page(SitePageKeys.Courses, CoursesRoute, SiteBlockType.Breadcrumbs, SiteBlockType.Courses, SiteBlockType.Scheduler);

    private static SiteBlueprintPage ContactPage() =>
        Page(SitePageKeys.Contact, ContactRoute, SiteBlockType.Breadcrumbs, SiteBlockType.ContactDetails,
            SiteBlockType.ContactForm, SiteBlockType.Map);

    /// <summary>
    /// The params array lets callers list blocks inline or, as AboutPage does, pass one built
    /// array.
    /// </summary>
    private static SiteBlueprintPage Page(string pageKey, string route, params SiteBlockType[] blocks) =>
        new() { PageKey = pageKey, Route = route, Blocks = blocks };
}
