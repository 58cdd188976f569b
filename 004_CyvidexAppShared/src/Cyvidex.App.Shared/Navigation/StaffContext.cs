using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Navigation;

/// <summary>
/// The tenant a staff mode works in: exactly one (OrgId) across the mode's resource endpoints,
/// kind-checked server-side — never client-trusted.
/// </summary>
public sealed record StaffContext(Guid OrgId, string OrgName, OrganizationKind Kind, OrgRole Role)
{
    /// <summary>
    /// Picks the row a mode works in: an already-active tenant that qualifies wins, otherwise
    /// the first qualifying row by name. Determinism matters more than the choice — the staff
    /// landings must CONVERGE on whatever this returns.
    /// Null when the identity holds no qualifying row.
    /// </summary>
    public static StaffContext? Resolve(
        NavMode mode, IReadOnlyList<OrgLocationDto> locations, Guid? activeOrgId)
    {
        var qualifying = locations.Where(l => NavModes.Satisfies(mode, l)).ToList();
        if (qualifying.Count == 0) return null;

        // A null activeOrgId matches no row, so the name order decides. Equal names keep their
        // input order, since OrderBy is stable.
        var pick = qualifying.FirstOrDefault(l => l.Id == activeOrgId)
                   ?? qualifying.OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase).First();

        // Role carries the row's full role flags, not only the one the mode requires.
        return new StaffContext(pick.Id, pick.Name, pick.Kind, pick.Roles);
    }
}
