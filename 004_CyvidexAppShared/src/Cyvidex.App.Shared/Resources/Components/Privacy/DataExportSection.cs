namespace Cyvidex.App.Shared.Resources.Components.Privacy;

/// <summary>
/// Compile-only marker for DataExportSection localized resources.
/// </summary>
public sealed class DataExportSection;
