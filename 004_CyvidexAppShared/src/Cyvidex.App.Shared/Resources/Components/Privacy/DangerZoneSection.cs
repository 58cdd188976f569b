namespace Cyvidex.App.Shared.Resources.Components.Privacy;

/// <summary>
/// Compile-only marker for DangerZoneSection localized resources.
/// </summary>
public sealed class DangerZoneSection;
