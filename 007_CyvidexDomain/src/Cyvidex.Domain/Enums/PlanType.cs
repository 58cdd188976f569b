namespace Cyvidex.Domain.Enums;

/// <summary>
/// Plan types: Training is zero and Nutrition is one.
/// </summary>
public enum PlanType
{
    Training,
    Nutrition,
}
