namespace Cyvidex.App.Shared.Resources.Pages.Therapist;

/// <summary>
/// Compile-only marker for PatientDetail localized resources.
/// </summary>
public sealed class PatientDetail;
