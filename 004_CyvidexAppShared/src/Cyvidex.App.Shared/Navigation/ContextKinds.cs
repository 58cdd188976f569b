/*
 * Static lookups with no state, each keyed by OrganizationKind. Callers walk Ordered for the
 * display order and call the three mapping methods for each kind. The switches in Icon and
 * DashboardRoute treat Gym as the default arm, so a kind they don't list also gets the gym icon
 * and gym dashboard.
 */
using Cyvidex.Domain.Enums;
using MudBlazor;

namespace Cyvidex.App.Shared.Navigation;

/// <summary>Per organisation kind: display order, icon, label key (in the Common catalog) and admin dashboard route.</summary>
public static class ContextKinds
{
    /// <summary>
    /// Gym is listed first, and the seven entries set the order in which kinds are shown.
    /// </summary>
    public static IReadOnlyList<OrganizationKind> Ordered { get; } =
    [
        OrganizationKind.Gym, OrganizationKind.PersonalTrainer, OrganizationKind.Practice, OrganizationKind.Club,
        OrganizationKind.Spa, OrganizationKind.HairSalon, OrganizationKind.BeautySalon,
    ];

    public static string Icon(OrganizationKind kind) => kind switch
    {
        OrganizationKind.PersonalTrainer => Icons.Material.Filled.SportsGymnastics,
        OrganizationKind.Practice => Icons.Material.Filled.MedicalServices,
        OrganizationKind.Club => Icons.Material.Filled.Groups,
        OrganizationKind.Spa => Icons.Material.Filled.Spa,
        OrganizationKind.HairSalon => Icons.Material.Filled.ContentCut,
        OrganizationKind.BeautySalon => Icons.Material.Filled.Face,
        _ => Icons.Material.Filled.FitnessCenter,
    };

    /// <summary>
    /// The key is the enum member's name with a fixed prefix, so HairSalon gives
    /// "OrgKindHairSalon". Renaming an enum member changes the key that the Common catalog must
    /// hold.
    /// </summary>
    public static string LabelKey(OrganizationKind kind) => "OrgKind" + kind;

    /// <summary>
    /// Spa, hair salon and beauty salon open their appointments page instead of a dashboard. Gym
    /// and any unlisted kind open the gym dashboard.
    /// </summary>
    public static string DashboardRoute(OrganizationKind kind) => kind switch
    {
        OrganizationKind.PersonalTrainer => AppRoutes.Pt.Dashboard,
        OrganizationKind.Practice => AppRoutes.Practice.Dashboard,
        OrganizationKind.Club => AppRoutes.Club.Dashboard,
        OrganizationKind.Spa => AppRoutes.Spa.Appointments,
        OrganizationKind.HairSalon => AppRoutes.Hair.Appointments,
        OrganizationKind.BeautySalon => AppRoutes.Beauty.Appointments,
        _ => AppRoutes.Gym.Dashboard,
    };
}
