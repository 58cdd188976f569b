using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Components.Dashboard;

/// <summary>
/// The dashboard's scope selection as a cascading value, shared because more
/// than one component reads it. Org carries the org kind's name
/// (e.g. "NonprofitDirect") or null when unknown.
/// </summary>
public sealed record DashboardScopeContextValue(string ScopeKind, Guid? OrgId, string? OrgKind)
{
    public static readonly DashboardScopeContextValue Member = new("member", null, null);

    public static readonly DashboardScopeContextValue AllOrgs = new("orgs", null, null);

    /// <summary>Decodes the switcher's keyed scope value ("member", "platform",
    /// "orgs", "org:{guid}") into the cascading context shape.</summary>
    public static DashboardScopeContextValue From(string scope, string? orgKind = null)
    {
        if (string.IsNullOrWhiteSpace(scope) || scope == "member")
            return Member;
        if (scope == "platform")
            return new DashboardScopeContextValue("platform", null, null);
        if (scope == "orgs")
            return AllOrgs;
        // Ordinal prefix match, so "Org:" is not an org scope. The guid is read from just after
        // the four-character prefix.
        if (scope.StartsWith("org:", StringComparison.Ordinal)
            && Guid.TryParse(scope.AsSpan(4), out var id))
        {
            // orgKind is kept only for a single-org scope; every other scope drops it.
            return new DashboardScopeContextValue("org", id, orgKind);
        }
        // Any unrecognised value, including "org:" with an unparsable guid, falls back to the
        // member scope instead of throwing.
        return Member;
    }

    /// <summary>The parsed org kind; null when OrgKind is not a recorded
    /// OrganizationKind value.</summary>
    public OrganizationKind? Kind => Enum.TryParse<OrganizationKind>(OrgKind, ignoreCase: true, out var k) ? k : null;
}
