/*
 * Holds the drawer link lists as NavItem records and renders any of them as a MudNavMenu.
 * Organisation tiers share builders: Appointments and Business prefix a route root such as "/pt",
 * Salon puts appointment routes directly under its root, and Staff serves the stylist and
 * practitioner tiers. ForTier picks a list by tier and returns an empty one for tiers it does not
 * name. ForMember puts the common links first, then one group chosen by organisation kind with the
 * gym links as default, then discover, support, help and, only on the web host, the app download.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Layout.Nav;

/// <summary>One drawer link: route, icon and label key (in <c>Resources.Layout.AppNav</c>).</summary>
public sealed record NavItem(string Href, string Icon, string LabelKey, bool ExactMatch = false);

/// <summary>The drawer links of each area, to the routes that have a page, and how a list of them renders.</summary>
public static class NavSections
{
    /// <summary>
    /// Shorthand for the record. exact defaults to false, which Render turns into prefix matching,
    /// so a link also lights up on every route beneath it. Only the dashboard and home links pass
    /// true.
    /// </summary>
    private static NavItem Item(string href, string icon, string key, bool exact = false) => new(href, icon, key, exact);

    /// <summary>
    /// Six links under root + "/appointments/", e.g. Appointments("/gym") starts with
    /// "/gym/appointments/services". Callers pass the root as a literal string, while the same
    /// tier's other links come from AppRoutes. Gym, Pt, Practice and Club use it. Salon lists the
    /// same six pages without the /appointments/ segment.
    /// </summary>
    private static IReadOnlyList<NavItem> Appointments(string root) =>
    [
        Item(root + "/appointments/services", Icons.Material.Filled.MiscellaneousServices, "NavServices"),
        Item(root + "/appointments/service-setup", Icons.Material.Filled.Tune, "NavServiceSetup"),
        Item(root + "/appointments/resources", Icons.Material.Filled.MeetingRoom, "NavResources"),
        Item(root + "/appointments/availability", Icons.Material.Filled.Schedule, "NavAvailability"),
        Item(root + "/appointments/packages", Icons.Material.Filled.Inventory2, "NavPackages"),
        Item(root + "/appointments/member-packages", Icons.Material.Filled.CardMembership, "NavMemberPackages"),
    ];

    /// <summary>
    /// Eight links appended at the end of the Gym, Pt, Practice and Club lists and of every Salon
    /// list. "/website/enquiries" lies under "/website" and both links use prefix matching, so both
    /// show as active on the enquiries page.
    /// </summary>
    private static IReadOnlyList<NavItem> Business(string root) =>
    [
        Item(root + "/members-billing", Icons.Material.Filled.ReceiptLong, "NavMembersBilling"),
        Item(root + "/payments", Icons.Material.Filled.Payments, "NavPayments"),
        Item(root + "/pricing", Icons.Material.Filled.Sell, "NavPricing"),
        Item(root + "/subscription", Icons.Material.Filled.WorkspacePremium, "NavSubscription"),
        Item(root + "/website", Icons.Material.Filled.Web, "NavWebsite"),
        Item(root + "/website/enquiries", Icons.Material.Filled.Inbox, "NavWebsiteEnquiries"),
        Item(root + "/profile", Icons.Material.Filled.Business, "NavOrgProfile"),
        Item(root + "/settings", Icons.Material.Filled.Settings, "NavSettings"),
    ];

    /// <summary>Salons and spas: appointments, clients and workers instead of the /appointments/ sub-area.</summary>
    private static IReadOnlyList<NavItem> Salon(string root) =>
    [
        Item(root + "/appointments", Icons.Material.Filled.EventAvailable, "NavAppointments"),
        Item(root + "/clients", Icons.Material.Filled.People, "NavClients"),
        Item(root + "/workers", Icons.Material.Filled.Badge, "NavWorkers"),
        Item(root + "/services", Icons.Material.Filled.MiscellaneousServices, "NavServices"),
        Item(root + "/service-setup", Icons.Material.Filled.Tune, "NavServiceSetup"),
        Item(root + "/resources", Icons.Material.Filled.MeetingRoom, "NavResources"),
        Item(root + "/availability", Icons.Material.Filled.Schedule, "NavAvailability"),
        Item(root + "/packages", Icons.Material.Filled.Inventory2, "NavPackages"),
        Item(root + "/member-packages", Icons.Material.Filled.CardMembership, "NavMemberPackages"),
        .. Business(root),
    ];

    /// <summary>
    /// Five links for staff tiers. The root itself is the dashboard and matches exactly; with
    /// prefix matching it would also light up on "/stylist/schedule" and on every other page below
    /// the root.
    /// </summary>
    private static IReadOnlyList<NavItem> Staff(string root) =>
    [
        Item(root, Icons.Material.Filled.Dashboard, "NavDashboard", exact: true),
        Item(root + "/schedule", Icons.Material.Filled.CalendarMonth, "NavSchedule"),
        Item(root + "/clients", Icons.Material.Filled.People, "NavClients"),
        Item(root + "/availability", Icons.Material.Filled.Schedule, "NavAvailability"),
        Item(root + "/services", Icons.Material.Filled.MiscellaneousServices, "NavServices"),
    ];

    /// <summary>The links of an organisation or staff area.</summary>
    public static IReadOnlyList<NavItem> ForTier(Tier tier) => tier switch
    {
        Tier.Gym =>
        [
            Item(AppRoutes.Gym.Dashboard, Icons.Material.Filled.Dashboard, "NavDashboard", exact: true),
            Item(AppRoutes.Gym.Members, Icons.Material.Filled.People, "NavMembers"),
            Item(AppRoutes.Gym.Plans, Icons.Material.Filled.ListAlt, "NavPlans"),
            .. Appointments("/gym"),
            Item(AppRoutes.Gym.AccessControl, Icons.Material.Filled.DoorFront, "NavAccessControl"),
            Item(AppRoutes.Gym.AuditLog, Icons.Material.Filled.History, "NavAuditLog"),
            Item(AppRoutes.Gym.SupportTickets, Icons.Material.Filled.SupportAgent, "NavSupportTickets"),
            .. Business("/gym"),
        ],
        Tier.Pt =>
        [
            Item(AppRoutes.Pt.Dashboard, Icons.Material.Filled.Dashboard, "NavDashboard", exact: true),
            Item(AppRoutes.Pt.Clients, Icons.Material.Filled.People, "NavClients"),
            Item(AppRoutes.Pt.Schedule, Icons.Material.Filled.CalendarMonth, "NavSchedule"),
            Item(AppRoutes.Pt.Availability, Icons.Material.Filled.Schedule, "NavAvailability"),
            .. Appointments("/pt"),
            .. Business("/pt"),
        ],
        Tier.Practice =>
        [
            Item(AppRoutes.Practice.Dashboard, Icons.Material.Filled.Dashboard, "NavDashboard", exact: true),
            Item(AppRoutes.Practice.Therapists, Icons.Material.Filled.MedicalServices, "NavTherapists"),
            .. Appointments("/practice"),
            Item(AppRoutes.Practice.Billing, Icons.Material.Filled.RequestQuote, "NavBilling"),
            .. Business("/practice"),
        ],
        Tier.Club =>
        [
            Item(AppRoutes.Club.Dashboard, Icons.Material.Filled.Dashboard, "NavDashboard", exact: true),
            Item(AppRoutes.Club.Members, Icons.Material.Filled.People, "NavMembers"),
            Item(AppRoutes.Club.Events, Icons.Material.Filled.Event, "NavEvents"),
            .. Appointments("/club"),
            .. Business("/club"),
        ],
        Tier.Spa => Salon("/spa"),
        Tier.HairSalon => Salon("/hair"),
        Tier.BeautySalon => Salon("/beauty"),
        Tier.Trainer =>
        [
            Item(AppRoutes.Trainer.Dashboard, Icons.Material.Filled.Dashboard, "NavDashboard", exact: true),
            Item(AppRoutes.Trainer.Schedule, Icons.Material.Filled.CalendarMonth, "NavSchedule"),
            Item(AppRoutes.Trainer.Plans, Icons.Material.Filled.ListAlt, "NavPlans"),
        ],
        Tier.Therapist =>
        [
            Item(AppRoutes.Therapist.Dashboard, Icons.Material.Filled.Dashboard, "NavDashboard", exact: true),
            Item(AppRoutes.Therapist.Patients, Icons.Material.Filled.People, "NavPatients"),
        ],
        Tier.Stylist => Staff("/stylist"),
        Tier.Practitioner => Staff("/practitioner"),
        _ => [],
    };

    /// <summary>The member area: everyone's links, then those of the kind of organisation the member acts in.</summary>
    public static IReadOnlyList<NavItem> ForMember(OrganizationKind kind, bool isWebHost) =>
    [
        Item(AppRoutes.Pages.Dashboard, Icons.Material.Filled.Home, "NavHome", exact: true),
        Item(AppRoutes.Pages.Calendar, Icons.Material.Filled.CalendarMonth, "NavCalendar"),
        Item(AppRoutes.Workouts.Dashboard, Icons.Material.Filled.FitnessCenter, "NavWorkouts"),
        Item(AppRoutes.TrainingPlans.Dashboard, Icons.Material.Filled.ListAlt, "NavTrainingPlans"),
        Item(AppRoutes.Exercises.Dashboard, Icons.Material.Filled.SportsGymnastics, "NavExercises"),
        Item(AppRoutes.Pages.Nutrition, Icons.Material.Filled.Restaurant, "NavNutrition"),
        Item(AppRoutes.NutritionPlans.Dashboard, Icons.Material.Filled.MenuBook, "NavNutritionPlans"),
        .. kind switch
        {
            OrganizationKind.Practice => (NavItem[])
            [
                Item(AppRoutes.My.TreatmentPlans, Icons.Material.Filled.MedicalServices, "NavTreatmentPlans"),
                Item(AppRoutes.My.PracticeAppointments, Icons.Material.Filled.EventAvailable, "NavAppointments"),
                Item(AppRoutes.My.InsuranceClaims, Icons.Material.Filled.RequestQuote, "NavInsuranceClaims"),
            ],
            OrganizationKind.Club =>
            [
                Item(AppRoutes.My.Club, Icons.Material.Filled.Groups, "NavMyClub"),
                Item(AppRoutes.My.ClubEvents, Icons.Material.Filled.Event, "NavEvents"),
            ],
            OrganizationKind.PersonalTrainer =>
            [
                Item(AppRoutes.My.Pt, Icons.Material.Filled.SportsGymnastics, "NavMyTrainer"),
                Item(AppRoutes.My.PtSessions, Icons.Material.Filled.EventAvailable, "NavPtSessions"),
            ],
            OrganizationKind.Spa or OrganizationKind.HairSalon or OrganizationKind.BeautySalon =>
            [
                Item(AppRoutes.My.Appointments, Icons.Material.Filled.EventAvailable, "NavAppointments"),
                Item(AppRoutes.My.WellnessServices, Icons.Material.Filled.Spa, "NavWellnessServices"),
            ],
            _ =>
            [
                Item(AppRoutes.Gyms.Dashboard, Icons.Material.Filled.Store, "NavGyms"),
                Item(AppRoutes.My.Membership, Icons.Material.Filled.CardMembership, "NavMembership"),
                Item(AppRoutes.My.Access, Icons.Material.Filled.DoorFront, "NavAccess"),
            ],
        },
        Item(AppRoutes.Pages.Discover, Icons.Material.Filled.Explore, "NavDiscover"),
        Item(AppRoutes.Support.Dashboard, Icons.Material.Filled.SupportAgent, "NavSupport"),
        Item(AppRoutes.Pages.Help, Icons.Material.Filled.HelpOutline, "NavHelp"),
        .. isWebHost ? [Item(AppRoutes.Pages.AppDownload, Icons.Material.Filled.Download, "NavAppDownload")] : Array.Empty<NavItem>(),
    ];

    /// <summary>
    /// Built once during type initialization and handed out as the same list on each access. Its
    /// gyms link is a literal route, unlike the others, which come from AppRoutes.
    /// </summary>
    public static IReadOnlyList<NavItem> Platform { get; } =
    [
        Item(AppRoutes.Platform.Analytics, Icons.Material.Filled.Insights, "NavAnalytics"),
        Item(AppRoutes.Platform.Organisations, Icons.Material.Filled.Business, "NavOrganisations"),
        Item("/platform/gyms", Icons.Material.Filled.FitnessCenter, "NavGyms"),
        Item(AppRoutes.Platform.Users, Icons.Material.Filled.People, "NavUsers"),
        Item(AppRoutes.Platform.MarketplaceCatalogue, Icons.Material.Filled.Storefront, "NavMarketplace"),
        Item(AppRoutes.Platform.Support, Icons.Material.Filled.SupportAgent, "NavSupport"),
        Item(AppRoutes.Platform.AuditLog, Icons.Material.Filled.History, "NavAuditLog"),
    ];

    /// <summary>Renders the links as a <see cref="MudNavMenu"/>.</summary>
    public static void Render(RenderTreeBuilder builder, IEnumerable<NavItem> items, IStringLocalizer localizer)
    {
        // Works for any list of links; the caller picks the list, as MemberNav does with
        // ForMember, and supplies the localizer whose resource holds the label keys.
        builder.OpenComponent<MudNavMenu>(0);
        // items is enumerated when MudNavMenu renders this fragment, not when Render is called,
        // and again each time that content re-renders.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
        {
            // An empty list, as ForTier returns for tiers it does not name, renders an empty
            // MudNavMenu.
            foreach (var item in items)
            {
                // All links share sequence 2 inside the loop; the key set next is what tells them
                // apart when the list changes.
                menu.OpenComponent<MudNavLink>(2);
                // Keying by Href keeps each link's component when links are added, removed or
                // reordered; Blazor throws if one list holds the same Href twice.
                menu.SetKey(item.Href);
                menu.AddComponentParameter(3, "Href", item.Href);
                menu.AddComponentParameter(4, "Icon", item.Icon);
                // Exact links are active only on their own route, and the others on that route and
                // anything beneath it. For a Staff list, "/stylist/clients" activates the clients
                // link but not the "/stylist" dashboard.
                menu.AddComponentParameter(5, "Match", item.ExactMatch ? NavLinkMatch.All : NavLinkMatch.Prefix);
                // Labels are looked up at render time, so a culture change shows on the next
                // render; a key missing from the resource shows as the key itself.
                menu.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, localizer[item.LabelKey].Value)));
                menu.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
