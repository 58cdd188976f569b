using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Cyvidex.CustomerWebsite.Tests")]

namespace Cyvidex.Sites.Widgets;

/// <summary>
/// Describes a single prop that a widget type accepts.
/// Returned by <see cref="IWidgetTypeSchema.Props"/> and used to validate widget input at create and update time.
/// </summary>
public record WidgetPropDefinition(
    string Name,
    WidgetPropType Type,
    bool Required,
    object? DefaultValue = null);
