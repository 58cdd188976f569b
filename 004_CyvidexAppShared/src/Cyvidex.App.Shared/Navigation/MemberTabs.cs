/*
 * Builds a new list of four tabs on each call. Only the second tab depends on the organisation
 * kind. Only the home tab sets ExactMatch.
 */
using Cyvidex.Domain.Enums;
using MudBlazor;

namespace Cyvidex.App.Shared.Navigation;

/// <summary>The mobile tab bar of the member area: home, the active organisation's own tab, calendar, profile.</summary>
public static class MemberTabs
{
    /// <summary>
    /// A null kind, Gym, PersonalTrainer or any unlisted kind gets the workouts tab. The three
    /// appointment-based kinds share one appointments tab.
    /// </summary>
    public static IReadOnlyList<MemberTab> For(OrganizationKind? kind) =>
    [
        new(AppRoutes.Pages.Dashboard, Icons.Material.Filled.Home, "TabHome", ExactMatch: true),
        kind switch
        {
            OrganizationKind.Practice => new(AppRoutes.My.TreatmentPlans, Icons.Material.Filled.MedicalServices, "TabTreatment"),
            OrganizationKind.Club => new(AppRoutes.My.Club, Icons.Material.Filled.Groups, "TabClub"),
            OrganizationKind.Spa or OrganizationKind.HairSalon or OrganizationKind.BeautySalon =>
                new(AppRoutes.My.Appointments, Icons.Material.Filled.EventAvailable, "TabAppointments"),
            _ => new(AppRoutes.Workouts.Dashboard, Icons.Material.Filled.FitnessCenter, "TabWorkouts"),
        },
        new(AppRoutes.Pages.Calendar, Icons.Material.Filled.CalendarMonth, "TabCalendar"),
        new(AppRoutes.Profile.Dashboard, Icons.Material.Filled.Person, "TabProfile"),
    ];
}
