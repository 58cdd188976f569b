namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for GoogleHealthConnectCard localized resources.
/// </summary>
public sealed class GoogleHealthConnectCard;
