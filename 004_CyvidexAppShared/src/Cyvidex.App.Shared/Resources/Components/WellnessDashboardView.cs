namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>String-catalog marker for the wellness dashboard view.</summary>
public sealed class WellnessDashboardView
{
}
