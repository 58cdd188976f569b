namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Site block kinds that are rendered by a first-party component.
/// </summary>
public enum SelfRenderingBlockKind
{
    /// <summary>
    /// Team is the zero value, so an unset kind reads as Team.
    /// </summary>
    Team,
    TeamList,
    Pricing,
    Courses,
    Scheduler,
    Contact,
    ContactDetails,
    BlogList,
    BlogPost,
    BlogPostList,
    BlogSidebar,
    CourseDetail,
    TeamMemberDetails,
    DayPassCheckout,
    DayPassComplete,
    DayPassCancel,
    PurchaseComplete,
    PurchaseCancel,
}
