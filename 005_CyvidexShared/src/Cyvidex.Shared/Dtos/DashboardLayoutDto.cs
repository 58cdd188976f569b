using System.Text.Json;

namespace Cyvidex.Shared.Dtos;

/// <summary>One dashboard tile: the widget instance id, the widget type, optional
/// per-widget settings and its grid position and size.</summary>
public record DashboardItemDto(
    string Id,
    string Type,
    JsonElement? Config,
    int X,
    int Y,
    int W,
    int H);

/// <summary>A dashboard tile layout, with flags telling whether it is the default
/// or a derived layout, and an optional organisation kind.</summary>
public record DashboardLayoutDto(
    IReadOnlyList<DashboardItemDto> Items,
    bool IsDefault,
    bool IsDerived = false,
    string? OrgKind = null);

/// <summary>One selectable option in a widget's configuration, pairing the stored
/// value with its display label.</summary>
public record WidgetConfigOptionDto(string Value, string Label);
