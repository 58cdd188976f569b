using Cyvidex.Domain.Enums;
namespace Cyvidex.Dashboard;

/// <summary>
/// Default placement and gating for one widget type. <see cref="ConfigSeries"/> and
/// <see cref="ConfigKey"/> name the typed per-widget settings.
/// </summary>
/// <param name="Scopes">Scopes the widget may appear on; empty means any scope.</param>
/// <param name="OrgKinds">Org kinds the widget is meaningful for; empty means any org.</param>
/// <param name="IsAvailable">False when the member lacks the signals the widget needs (e.g. not connected).</param>
/// <param name="ConfigFields">
/// Per-instance settings editable from the widget's gear popover. See <see cref="WidgetConfigField"/>.
/// </param>
public sealed record WidgetCatalogEntry(
    string Type,
    string ConfigSeries,
    string ConfigKey,
    string Category,
    int DefaultW,
    int DefaultH,
    int MinW,
    int MinH,
    IReadOnlyList<DashboardScopeKind> Scopes,
    IReadOnlyList<OrganizationKind> OrgKinds,
    Func<DashboardAvailability, bool> IsAvailable)
{
    /// <summary>
    /// Defaults to an empty array rather than null, so entries built without an initializer report
    /// no editable settings and callers can enumerate the list without a null check.
    /// </summary>
    public IReadOnlyList<WidgetConfigField> ConfigFields { get; init; } = Array.Empty<WidgetConfigField>();
}
