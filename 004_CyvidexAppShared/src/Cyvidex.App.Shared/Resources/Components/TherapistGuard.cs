namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for TherapistGuard localized resources.
/// </summary>
public sealed class TherapistGuard;
