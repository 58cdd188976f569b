namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for StoreCard localized resources.
/// </summary>
public sealed class StoreCard;
