namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for HealthConnectCard localized resources.
/// </summary>
public sealed class HealthConnectCard;
