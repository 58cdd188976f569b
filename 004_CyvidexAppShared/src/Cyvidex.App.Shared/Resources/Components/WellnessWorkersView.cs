namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>String-catalog marker for the wellness workers view.</summary>
public sealed class WellnessWorkersView
{
}
