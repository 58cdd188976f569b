namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for GlucoseWidget localized resources.
/// </summary>
public sealed class GlucoseWidget;
