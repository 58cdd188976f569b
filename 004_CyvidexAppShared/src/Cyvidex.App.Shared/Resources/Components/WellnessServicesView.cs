namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>String-catalog marker for the wellness services view.</summary>
public sealed class WellnessServicesView
{
}
