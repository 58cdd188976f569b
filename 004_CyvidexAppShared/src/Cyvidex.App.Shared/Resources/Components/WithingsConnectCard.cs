namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for WithingsConnectCard localized resources.
/// </summary>
public sealed class WithingsConnectCard;
