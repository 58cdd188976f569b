namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for PackagesConfigView localized resources.
/// </summary>
public sealed class PackagesConfigView;
