namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>String-catalog marker for the wellness clients view.</summary>
public sealed class WellnessClientsView
{
}
