namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>String-catalog marker for the wellness appointment-create
/// dialog.</summary>
public sealed class WellnessAppointmentCreateDialog
{
}
