/*
 * Holds the app's route paths as string constants in nested static classes grouped by area, so
 * pages and links share one spelling of each URL. Paths that need an id or token come from small
 * methods that put the value after a fixed prefix, e.g. Gym.Member(id) gives "/gym/members/"
 * followed by the Guid in its default lowercase, hyphenated 36-character form. Tiers repeats the
 * first path segment of thirteen groups without the slash, StaffGuardRoles re-exposes two UserRole
 * values as constants, and the Tier enum fixes an explicit integer for each dashboard tier.
 */
namespace Cyvidex.App.Shared.Navigation;

/// <summary>
/// Shell-independent route URLs and base-route constants.
/// </summary>
public static class AppRoutes
{
    /// <summary>
    /// Routes under "/gym". Being const, these values are copied into each calling assembly at
    /// compile time, so changing one means rebuilding every consumer; they can also be attribute
    /// arguments, which the Member, SupportTicket and Trainer methods cannot.
    /// </summary>
    public static class Gym
    {
        /// <summary>
        /// Dashboard is the group's bare root path, the same pattern every group with a Dashboard
        /// uses; Pages.Dashboard is "/" itself.
        /// </summary>
        public const string Dashboard = "/gym";
        public const string AccessControl = "/gym/access-control";
        public const string AuditLog = "/gym/audit-log";
        public const string Subscription = "/gym/subscription";
        /// <summary>
        /// The "/dashboard/edit" suffix repeats under Gym, Platform, Club, Practice, Pt and Pages,
        /// so changing that suffix means editing each one.
        /// </summary>
        public const string DashboardEdit = "/gym/dashboard/edit";
        /// <summary>
        /// Names prefixed with Appointments map to paths under "/gym/appointments/"; Gym has no
        /// plain Availability or Services constant, only these prefixed ones.
        /// </summary>
        public const string AppointmentsMemberPackages = "/gym/appointments/member-packages";
        public const string MembersBilling = "/gym/members-billing";
        public const string AppointmentsPackages = "/gym/appointments/packages";
        public const string Payments = "/gym/payments";
        public const string Plans = "/gym/plans";
        public const string Pricing = "/gym/pricing";
        public const string AppointmentsResources = "/gym/appointments/resources";
        public const string AppointmentsServiceSetup = "/gym/appointments/service-setup";
        public const string AppointmentsServices = "/gym/appointments/services";
        public const string Settings = "/gym/settings";
        public const string AppointmentsAvailability = "/gym/appointments/availability";
        public const string HelpGuides = "/gym/help-guides";
        public const string Help = "/gym/help";
        public const string Members = "/gym/members";
        /// <summary>
        /// Builds "/gym/members/" plus the Guid in its default lowercase hyphenated form, the same
        /// form every Guid helper in this class produces.
        /// </summary>
        public static string Member(Guid userId) => $"/gym/members/{userId}";
        public const string Profile = "/gym/profile";
        public const string SupportTickets = "/gym/support-tickets";
        /// <summary>
        /// Ticket detail nests under "/gym/support-tickets", while Platform.SupportTicket nests
        /// under "/platform/support".
        /// </summary>
        public static string SupportTicket(Guid ticketId) => $"/gym/support-tickets/{ticketId}";
        public const string Trainers = "/gym/trainers";
        public static string Trainer(Guid userId) => $"/gym/trainers/{userId}";
        /// <summary>
        /// WebsiteEnquiries is a child of Website's path; the same pair exists under Beauty, Club,
        /// Hair, Practice, Pt and Spa.
        /// </summary>
        public const string Website = "/gym/website";
        public const string WebsiteEnquiries = "/gym/website/enquiries";
    }

    /// <summary>
    /// Routes under "/therapist"; the segment equals Tiers.Therapist.
    /// </summary>
    public static class Therapist
    {
        public const string Dashboard = "/therapist";
        public const string Patients = "/therapist/patients";
        public static string Patient(Guid userId) => $"/therapist/patients/{userId}";
    }

    /// <summary>
    /// Stylist and Practitioner hold the same six pages at the same relative paths; only the root
    /// segment differs.
    /// </summary>
    public static class Stylist
    {
        public const string Dashboard = "/stylist";
        public const string Schedule = "/stylist/schedule";
        public const string Clients = "/stylist/clients";
        public static string Client(Guid userId) => $"/stylist/clients/{userId}";
        public const string Availability = "/stylist/availability";
        public const string Services = "/stylist/services";
    }

    public static class Practitioner
    {
        public const string Dashboard = "/practitioner";
        public const string Schedule = "/practitioner/schedule";
        public const string Clients = "/practitioner/clients";
        public static string Client(Guid userId) => $"/practitioner/clients/{userId}";
        public const string Availability = "/practitioner/availability";
        public const string Services = "/practitioner/services";
    }

    /// <summary>
    /// Several names here (AuditLog, Help, HelpGuides, Pricing, DashboardEdit) repeat Gym's under a
    /// different root, so qualify with the class name to pick the right one.
    /// </summary>
    public static class Platform
    {
        public const string Dashboard = "/platform";
        public const string Analytics = "/platform/analytics";
        public const string AuditLog = "/platform/audit-log";
        public const string DashboardEdit = "/platform/dashboard/edit";
        public const string FeatureFlags = "/platform/feature-flags";
        public const string Organisations = "/platform/organisations";
        public static string Organisation(Guid orgId) => $"/platform/organisations/{orgId}";
        public const string Help = "/platform/help";
        public const string HelpGuides = "/platform/help-guides";
        public const string MarketplaceCatalogue = "/platform/marketplace/catalogue";
        public const string Pricing = "/platform/pricing";
        public const string Support = "/platform/support";
        public const string Users = "/platform/users";
        public const string Websites = "/platform/websites";
        /// <summary>
        /// The ticket path is a child of Support's own path, giving "/platform/support/{id}", not
        /// the member-facing "/support/{id}" from Support.Ticket.
        /// </summary>
        public static string SupportTicket(Guid ticketId) => $"/platform/support/{ticketId}";
        /// <summary>
        /// The detail path is a child of Websites (plural), so Website(id) is "/platform/websites/"
        /// plus the Guid.
        /// </summary>
        public static string Website(Guid websiteId) => $"/platform/websites/{websiteId}";
    }

    /// <summary>
    /// Active and New sit at the same path depth as Detail's id segment; a Guid string never spells
    /// "active" or "new", so Detail can never produce those two fixed paths.
    /// </summary>
    public static class Workouts
    {
        public const string Dashboard = "/workouts";
        public const string Active = "/workouts/active";
        public static string Detail(Guid id) => $"/workouts/{id}";
        public const string New = "/workouts/new";
        /// <summary>
        /// Appends "/summary" after the id, so Detail(id) is a prefix of Summary(id) for the same
        /// id.
        /// </summary>
        public static string Summary(Guid id) => $"/workouts/{id}/summary";
    }

    /// <summary>
    /// TrainingPlans, NutritionPlans, Exercises and Gyms share one pattern: a constant list path
    /// plus a Detail method that appends the Guid to it.
    /// </summary>
    public static class TrainingPlans
    {
        public const string Dashboard = "/training-plans";
        public static string Detail(Guid id) => $"/training-plans/{id}";
    }

    public static class NutritionPlans
    {
        public const string Dashboard = "/nutrition-plans";
        public static string Detail(Guid id) => $"/nutrition-plans/{id}";
    }

    public static class Exercises
    {
        public const string Dashboard = "/exercises";
        public static string Detail(Guid id) => $"/exercises/{id}";
    }

    public static class Gyms
    {
        public const string Dashboard = "/gyms";
        public static string Detail(Guid id) => $"/gyms/{id}";
        /// <summary>
        /// Extends Detail(id) with "/leaderboard", so both take the same gym id.
        /// </summary>
        public static string Leaderboard(Guid id) => $"/gyms/{id}/leaderboard";
    }

    /// <summary>
    /// Member-facing support; unlike Platform.SupportTicket, no segment sits between the root and
    /// the ticket id.
    /// </summary>
    public static class Support
    {
        public const string Dashboard = "/support";
        public static string Ticket(Guid id) => $"/support/{id}";
    }

    /// <summary>
    /// Top-level pages with no shared prefix; each constant is its own root segment.
    /// </summary>
    public static class Pages
    {
        public const string About = "/about";
        /// <summary>
        /// SignIn is hyphenated ("/sign-in") while Signup is not ("/signup"); copy the exact
        /// strings rather than deriving one from the other.
        /// </summary>
        public const string SignIn = "/sign-in";
        public const string Achievements = "/achievements";
        public const string Activity = "/activity";
        /// <summary>
        /// The constant name differs from its path "/app", so search by the constant, not the path
        /// text.
        /// </summary>
        public const string AppDownload = "/app";
        public const string Appointments = "/appointments";
        public const string BodyMetrics = "/body-metrics";
        public const string Book = "/book";
        public const string Calendar = "/calendar";
        public const string Cycle = "/cycle";
        public const string Dashboard = "/";
        public const string DashboardEdit = "/dashboard/edit";
        public const string Discover = "/discover";
        public const string Help = "/help";
        /// <summary>
        /// Inserts slug as given, without URL-encoding: a slug containing "/" adds path segments,
        /// "?" starts a query, and a null slug yields "/help/".
        /// </summary>
        public static string HelpArticle(string slug) => $"/help/{slug}";
        public const string Integrations = "/integrations";
        public const string SwitchLanguage = "/switch-language";
        public const string SwitchLocation = "/switch-location";
        public const string Membership = "/membership";
        public const string NotFound = "/not-found";
        public const string Nutrition = "/nutrition";
        public const string Orgs = "/orgs";
        public const string OrgsEdit = "/orgs/edit";
        /// <summary>
        /// Claim and Join use the same raw interpolation as HelpArticle; the token follows
        /// "/claim/" or "/join/" unencoded, so "/" or "?" in it changes the resulting path.
        /// </summary>
        public static string Claim(string token) => $"/claim/{token}";
        public static string Join(string token) => $"/join/{token}";
        public const string Settings = "/settings";
        public const string Search = "/search";
        public const string Signup = "/signup";
    }

    /// <summary>
    /// Beauty, Hair and Spa share the same sixteen pages, all directly under their root; Club, Gym,
    /// Practice and Pt put appointment pages under an "appointments" segment instead.
    /// </summary>
    public static class Beauty
    {
        public const string Dashboard = "/beauty";
        public const string Appointments = "/beauty/appointments";
        public const string Availability = "/beauty/availability";
        public const string MemberPackages = "/beauty/member-packages";
        public const string MembersBilling = "/beauty/members-billing";
        public const string Packages = "/beauty/packages";
        public const string Payments = "/beauty/payments";
        public const string Pricing = "/beauty/pricing";
        public const string Profile = "/beauty/profile";
        public const string Resources = "/beauty/resources";
        public const string ServiceSetup = "/beauty/service-setup";
        public const string Services = "/beauty/services";
        public const string Settings = "/beauty/settings";
        public const string Subscription = "/beauty/subscription";
        public const string Website = "/beauty/website";
        public const string WebsiteEnquiries = "/beauty/website/enquiries";
    }

    /// <summary>
    /// Club follows Gym's appointment layout and adds Events; "/club/events" is a different path
    /// from Hub.Events at "/events".
    /// </summary>
    public static class Club
    {
        public const string Dashboard = "/club";
        public const string Subscription = "/club/subscription";
        public const string DashboardEdit = "/club/dashboard/edit";
        public const string Events = "/club/events";
        public const string AppointmentsMemberPackages = "/club/appointments/member-packages";
        public const string Members = "/club/members";
        public const string MembersBilling = "/club/members-billing";
        public const string AppointmentsPackages = "/club/appointments/packages";
        public const string Payments = "/club/payments";
        public const string Pricing = "/club/pricing";
        public const string Profile = "/club/profile";
        public const string AppointmentsResources = "/club/appointments/resources";
        public const string AppointmentsServiceSetup = "/club/appointments/service-setup";
        public const string AppointmentsServices = "/club/appointments/services";
        public const string Settings = "/club/settings";
        public const string AppointmentsAvailability = "/club/appointments/availability";
        public const string Website = "/club/website";
        public const string WebsiteEnquiries = "/club/website/enquiries";
    }

    public static class Hair
    {
        public const string Dashboard = "/hair";
        public const string Appointments = "/hair/appointments";
        public const string Availability = "/hair/availability";
        public const string MemberPackages = "/hair/member-packages";
        public const string MembersBilling = "/hair/members-billing";
        public const string Packages = "/hair/packages";
        public const string Payments = "/hair/payments";
        public const string Pricing = "/hair/pricing";
        public const string Profile = "/hair/profile";
        public const string Resources = "/hair/resources";
        public const string ServiceSetup = "/hair/service-setup";
        public const string Services = "/hair/services";
        public const string Settings = "/hair/settings";
        public const string Subscription = "/hair/subscription";
        public const string Website = "/hair/website";
        public const string WebsiteEnquiries = "/hair/website/enquiries";
    }

    /// <summary>
    /// Sessions and Events sit at the site root with no group segment, even though they have their
    /// own class.
    /// </summary>
    public static class Hub
    {
        public const string Sessions = "/sessions";
        public const string Events = "/events";
    }

    /// <summary>
    /// Dashboard is the bare "/legal" root; the two account-deletion pages are siblings, neither
    /// nested under the other.
    /// </summary>
    public static class Legal
    {
        public const string AccountDeletion = "/legal/account-deletion";
        public const string AccountDeletionCancelled = "/legal/account-deletion-cancelled";
        public const string Dashboard = "/legal";
        public const string Privacy = "/legal/privacy";
        public const string SiteNotice = "/legal/site-notice";
        public const string Terms = "/legal/terms";
    }

    /// <summary>
    /// Member-scoped pages under "/my"; there is no Dashboard constant, so no bare "/my" path is
    /// defined.
    /// </summary>
    public static class My
    {
        public const string ClubEvents = "/my/club-events";
        public const string InsuranceClaims = "/my/insurance-claims";
        public const string Access = "/my/access";
        public const string Appointments = "/my/appointments";
        public const string Club = "/my/club";
        public const string MedicationPlan = "/my/medication-plan";
        public const string Membership = "/my/membership";
        public const string Pt = "/my/pt";
        public const string PracticeAppointments = "/my/practice-appointments";
        public const string PtSessions = "/my/pt-sessions";
        public const string TreatmentPlans = "/my/treatment-plans";
        public const string WellnessServices = "/my/wellness-services";
    }

    /// <summary>
    /// Start is the bare root; each kind page adds one segment whose text equals the Tiers constant
    /// of the same name, e.g. Onboarding.Hair is "/onboarding/" + Tiers.Hair.
    /// </summary>
    public static class Onboarding
    {
        public const string Start = "/onboarding";
        public const string Beauty = "/onboarding/beauty";
        public const string Club = "/onboarding/club";
        public const string Complete = "/onboarding/complete";
        public const string Gym = "/onboarding/gym";
        public const string Hair = "/onboarding/hair";
        public const string Practice = "/onboarding/practice";
        public const string Pt = "/onboarding/pt";
        public const string Spa = "/onboarding/spa";
    }

    public static class Practice
    {
        public const string Dashboard = "/practice";
        /// <summary>
        /// Billing ("/practice/billing") and MembersBilling ("/practice/members-billing") are
        /// separate paths.
        /// </summary>
        public const string Billing = "/practice/billing";
        public const string Subscription = "/practice/subscription";
        public const string DashboardEdit = "/practice/dashboard/edit";
        public const string AppointmentsMemberPackages = "/practice/appointments/member-packages";
        public const string MembersBilling = "/practice/members-billing";
        public const string AppointmentsPackages = "/practice/appointments/packages";
        public const string Patients = "/practice/patients";
        public const string Payments = "/practice/payments";
        public const string Pricing = "/practice/pricing";
        public const string Profile = "/practice/profile";
        public const string AppointmentsResources = "/practice/appointments/resources";
        public const string AppointmentsServiceSetup = "/practice/appointments/service-setup";
        public const string AppointmentsServices = "/practice/appointments/services";
        public const string Settings = "/practice/settings";
        public const string AppointmentsAvailability = "/practice/appointments/availability";
        public const string Therapists = "/practice/therapists";
        public const string Website = "/practice/website";
        public const string WebsiteEnquiries = "/practice/website/enquiries";
    }

    /// <summary>
    /// The user's own profile area under "/profile", a different path from business pages such as
    /// Gym.Profile ("/gym/profile").
    /// </summary>
    public static class Profile
    {
        public const string Dashboard = "/profile";
        public const string Records = "/profile/records";
        public const string Billing = "/profile/billing";
        public const string Details = "/profile/details";
        public const string Memberships = "/profile/memberships";
        public const string Notifications = "/profile/notifications";
        public const string Privacy = "/profile/privacy";
        public const string Security = "/profile/security";
    }

    public static class Pt
    {
        public const string Dashboard = "/pt";
        /// <summary>
        /// Pt has both Availability ("/pt/availability") and AppointmentsAvailability
        /// ("/pt/appointments/availability"), which are distinct paths.
        /// </summary>
        public const string Availability = "/pt/availability";
        public const string Subscription = "/pt/subscription";
        public const string Clients = "/pt/clients";
        public const string DashboardEdit = "/pt/dashboard/edit";
        public const string AppointmentsMemberPackages = "/pt/appointments/member-packages";
        public const string MembersBilling = "/pt/members-billing";
        public const string AppointmentsPackages = "/pt/appointments/packages";
        public const string Payments = "/pt/payments";
        public const string Pricing = "/pt/pricing";
        public const string Profile = "/pt/profile";
        public const string AppointmentsResources = "/pt/appointments/resources";
        public const string Schedule = "/pt/schedule";
        public const string AppointmentsServiceSetup = "/pt/appointments/service-setup";
        public const string AppointmentsServices = "/pt/appointments/services";
        public const string Settings = "/pt/settings";
        public const string AppointmentsAvailability = "/pt/appointments/availability";
        public const string Website = "/pt/website";
        public const string WebsiteEnquiries = "/pt/website/enquiries";
    }

    public static class Spa
    {
        public const string Dashboard = "/spa";
        public const string Appointments = "/spa/appointments";
        public const string Availability = "/spa/availability";
        public const string MemberPackages = "/spa/member-packages";
        public const string MembersBilling = "/spa/members-billing";
        public const string Packages = "/spa/packages";
        public const string Payments = "/spa/payments";
        public const string Pricing = "/spa/pricing";
        public const string Profile = "/spa/profile";
        public const string Resources = "/spa/resources";
        public const string ServiceSetup = "/spa/service-setup";
        public const string Services = "/spa/services";
        public const string Settings = "/spa/settings";
        public const string Subscription = "/spa/subscription";
        public const string Website = "/spa/website";
        public const string WebsiteEnquiries = "/spa/website/enquiries";
    }

    /// <summary>
    /// Bare segments without a leading slash; each of the thirteen equals the first segment of the
    /// route group with the same name, so AppRoutes.Gym.Dashboard is "/" + Tiers.Gym. Changing one
    /// without that group's paths breaks this match.
    /// </summary>
    public static class Tiers
    {
        public const string Gym = "gym";
        public const string Pt = "pt";
        public const string Practice = "practice";
        public const string Club = "club";
        public const string Spa = "spa";
        public const string Hair = "hair";
        public const string Beauty = "beauty";
        /// <summary>
        /// Matches the "/trainer" group, not Gym.Trainers ("/gym/trainers").
        /// </summary>
        public const string Trainer = "trainer";
        public const string Therapist = "therapist";
        public const string Stylist = "stylist";
        public const string Practitioner = "practitioner";
        public const string Platform = "platform";
        public const string Onboarding = "onboarding";
    }

    /// <summary>
    /// Routes under "/trainer"; besides Gym's "/gym/plans", this is the only group with a Plans
    /// page.
    /// </summary>
    public static class Trainer
    {
        public const string Dashboard = "/trainer";
        public const string Clients = "/trainer/clients";
        public const string Schedule = "/trainer/schedule";
        public const string Plans = "/trainer/plans";
    }
}

/// <summary>
/// Staff roles used to guard staff-only pages.
/// </summary>
public static class StaffGuardRoles
{
    /// <summary>
    /// Enum members are compile-time constants, so these fields can be const and used in attribute
    /// arguments or switch cases; only Trainer and Therapist are defined.
    /// </summary>
    public const Cyvidex.Domain.Enums.UserRole Trainer = Cyvidex.Domain.Enums.UserRole.Trainer;
    public const Cyvidex.Domain.Enums.UserRole Therapist = Cyvidex.Domain.Enums.UserRole.Therapist;
}

/// <summary>
/// Tier identifies the single dashboard layout a route mode resolves to.
/// </summary>
public enum Tier
{
    /// <summary>
    /// Explicit numbers keep each member's integer fixed if members are reordered; Default is 0, so
    /// an unassigned Tier is Default.
    /// </summary>
    Default = 0,
    Gym = 1,
    Pt = 2,
    Practice = 3,
    Club = 4,
    Spa = 5,
    /// <summary>
    /// The matching Tiers strings are "hair" and "beauty", so parsing those strings as a Tier by
    /// name would not find HairSalon or BeautySalon.
    /// </summary>
    HairSalon = 6,
    BeautySalon = 7,
    Trainer = 8,
    Therapist = 9,
    Stylist = 10,
    Practitioner = 11,
    Platform = 12,
    Onboarding = 13,
    /// <summary>
    /// Business, Studio and Location, like Default, have no counterpart in Tiers or in the route
    /// groups above.
    /// </summary>
    Business = 14,
    Studio = 15,
    Location = 16,
}
