/*
 * Lists the kinds of content block a site page can hold, and the fixed string keys that name site
 * pages. SiteBlockType members take implicit values in declaration order, with Banner at 0 and Faq
 * at 44. Inserting a member anywhere but the end therefore renumbers every later member.
 */
namespace Cyvidex.Domain.Entities;

public enum SiteBlockType
{
    Banner,
    About,
    AboutIntro,
    Features,
    Reasons,
    Counter,
    Courses,
    Scheduler,
    Team,
    TeamList,
    Gallery,
    Video,
    Partner,
    CustomerQuote,
    Pricing,
    Discount,
    ContactForm,
    ContactDetails,
    Map,
    Breadcrumbs,
    Header,
    Footer,
    SideNav,
    LegalText,
    BlogList,
    BlogPost,
    Contact,
    BlogPostList,
    BlogSidebar,
    CourseDetail,
    TeamMemberDetails,
    DayPassCheckout,
    DayPassComplete,
    DayPassCancel,
    PurchaseComplete,
    PurchaseCancel,
    CtaSection,
    NewsletterSignup,
    Hero,
    Countdown,
    LeadForm,
    BrochureDownload,
    RichText,
    MediaGrid,
    Faq,
}

/// <summary>
/// Page keys are lowercase, hyphen-separated constants. Because they are const, their values are
/// compiled into every calling assembly, so changing a key means rebuilding the callers too.
/// </summary>
public static class SitePageKeys
{
    public const string Home = "home";
    public const string About = "about";
    public const string Blog = "blog";
    public const string Courses = "courses";
    public const string Team = "team";
    public const string Contact = "contact";
    public const string LegalImprint = "legal-imprint";
    public const string LegalPrivacy = "legal-privacy";
    public const string LegalTerms = "legal-terms";
    public const string BlogPost = "blog-post";
    public const string CourseDetail = "course-detail";
    public const string TeamMember = "team-member";
    public const string DayPassStart = "day-pass-start";
    public const string DayPassComplete = "day-pass-complete";
    public const string DayPassCancel = "day-pass-cancel";
    public const string PurchaseComplete = "purchase-complete";
    public const string PurchaseCancel = "purchase-cancel";
}
