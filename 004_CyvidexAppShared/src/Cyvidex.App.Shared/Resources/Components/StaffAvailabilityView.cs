namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for StaffAvailabilityView localized resources.
/// </summary>
public sealed class StaffAvailabilityView;
