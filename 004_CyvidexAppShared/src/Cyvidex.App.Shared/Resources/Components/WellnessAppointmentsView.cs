namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>String-catalog marker for the wellness appointments view.</summary>
public sealed class WellnessAppointmentsView
{
}
