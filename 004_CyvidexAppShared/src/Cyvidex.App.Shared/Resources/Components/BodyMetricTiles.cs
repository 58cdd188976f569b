namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for BodyMetricTiles localized resources.
/// </summary>
public sealed class BodyMetricTiles;
