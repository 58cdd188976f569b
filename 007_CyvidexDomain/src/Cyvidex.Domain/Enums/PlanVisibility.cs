namespace Cyvidex.Domain.Enums;

/// <summary>
/// Plan visibility levels, with Private as the zero default.
/// </summary>
public enum PlanVisibility
{
    Private,
    GymInternal,
    SharedExplicit,
}
