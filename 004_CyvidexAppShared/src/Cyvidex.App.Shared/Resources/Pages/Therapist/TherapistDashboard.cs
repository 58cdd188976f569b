namespace Cyvidex.App.Shared.Resources.Pages.Therapist;

/// <summary>
/// Compile-only marker for TherapistDashboard localized resources.
/// </summary>
public sealed class TherapistDashboard;
