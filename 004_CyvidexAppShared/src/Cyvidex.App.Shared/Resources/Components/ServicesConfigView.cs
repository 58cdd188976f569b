namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for ServicesConfigView localized resources.
/// </summary>
public sealed class ServicesConfigView;
