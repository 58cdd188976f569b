namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for GoogleHealthCard localized resources.
/// </summary>
public sealed class GoogleHealthCard;
