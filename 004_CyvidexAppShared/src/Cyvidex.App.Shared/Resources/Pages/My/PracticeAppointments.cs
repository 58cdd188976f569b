namespace Cyvidex.App.Shared.Resources.Pages.My;

/// <summary>
/// Compile-only marker for PracticeAppointments localized resources.
/// </summary>
public sealed class PracticeAppointments;
