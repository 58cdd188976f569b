namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for ServiceSetupView localized resources.
/// </summary>
public sealed class ServiceSetupView;
