namespace Cyvidex.Dashboard;

/// <summary>The widget catalog (S205-06) — readable from the resolver
/// (S205-07) without depending on the API project.</summary>
public interface IWidgetCatalog
{
    /// <summary>
    /// Every entry, unfiltered; the add-palette uses Available instead.
    /// </summary>
    IReadOnlyList<WidgetCatalogEntry> All { get; }
    /// <summary>
    /// Null when no entry matches this type and series.
    /// </summary>
    WidgetCatalogEntry? Find(string type, string? series);

    /// <summary>The catalog entries legal for this scope and currently
    /// available — the add-palette contents in one call.</summary>
    IReadOnlyList<WidgetCatalogEntry> Available(DashboardScopeContext ctx);
}
