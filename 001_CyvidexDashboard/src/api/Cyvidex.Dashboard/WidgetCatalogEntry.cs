using Cyvidex.Domain.Enums;

namespace Cyvidex.Dashboard;

/// <summary>
/// One entry in the widget catalog: a widget type the add-palette can
/// offer, what it renders by default (spec 13.5), and the cheap,
/// batch-loadable predicate that says whether it's worth offering right
/// now. Org gating (spec 11.5/11.6) rides on the same predicate so the
/// catalog endpoint needs no async storage read.
/// </summary>
public sealed record WidgetCatalogEntry(
    string Type,
    string? ConfigSeries,
    string? ConfigKey,
    string Category,
    int DefaultW,
    int DefaultH,
    int MinW,
    int MinH,
    IReadOnlyList<DashboardScopeKind> Scopes,
    IReadOnlyList<OrganizationKind>? OrgKinds,
    Func<DashboardAvailability, bool> IsAvailable)
{
    /// <summary>The editable settings this widget exposes — composed from
    /// its type and series/key by <see cref="WidgetCatalog"/>, serialized
    /// as part of the catalog-row shape.</summary>
    public IReadOnlyList<WidgetConfigField> ConfigFields { get; init; } = [];
}
