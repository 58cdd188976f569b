namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for ResourcesConfigView localized resources.
/// </summary>
public sealed class ResourcesConfigView;
