using Cyvidex.Domain.Enums;

namespace Cyvidex.Dashboard;

/// <summary>How the editor renders a widget's own setting (spec 13.2).</summary>
public enum WidgetConfigFieldType { Text, Select }

/// <summary>One selectable value with its display label.</summary>
public sealed record WidgetConfigOption(string Value, string Label);

/// <summary>
/// One user-editable setting of a widget type — this is the widget's entire
/// editor vocabulary (spec 13.2). The title and accent are universal; a
/// field names which part of the widget's configuration it changes:
/// <see cref="Key"/> is <c>WidgetInstance.ConfigKey</c> (stat tile /
/// body-metric widgets), anything else rides the params bag. The web
/// renders a control per field generically — no per-type editor code.
/// </summary>
public sealed record WidgetConfigField(
    string Key, string Label, WidgetConfigFieldType Type,
    string? Default, IReadOnlyList<WidgetConfigOption>? Options);
