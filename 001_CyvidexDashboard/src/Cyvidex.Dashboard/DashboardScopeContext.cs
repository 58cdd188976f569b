using Cyvidex.Domain.Enums;
namespace Cyvidex.Dashboard;

/// <summary>
/// Where the viewer is in the app when rendering a dashboard. Widget scope and org-kind gating check
/// against this, so the same registry serves every tab without hard-coding which widgets go where.
/// </summary>
/// <param name="ScopeKind">Personal, org-entity, or the organization overview.</param>
/// <param name="OrgKind">Set only when <paramref name="ScopeKind"/> is <see cref="DashboardScopeKind.OrgEntity"/>.</param>
/// <param name="MemberSignals">
/// Presence of the wearable/data sources the *member* has — distinct from org-admin source
/// management, so the personal dashboard shows only what the person actually has connected.
/// </param>
public sealed record DashboardScopeContext(
    DashboardScopeKind ScopeKind,
    OrganizationKind? OrgKind,
    DashboardAvailability MemberSignals);
