namespace Cyvidex.App.Shared.Resources.Pages.Therapist;

/// <summary>
/// Compile-only marker for Patients localized resources.
/// </summary>
public sealed class Patients;
