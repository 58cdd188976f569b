namespace Cyvidex.Dashboard;

/// <summary>The accent colors a widget's "color" setting may take: the UI theme's color names.</summary>
public static class WidgetColors
{
    public const string Default = "Default";

    public static readonly IReadOnlyList<string> Palette =
        ["Primary", "Secondary", "Tertiary", "Info", "Success", "Warning", "Error"];
}
