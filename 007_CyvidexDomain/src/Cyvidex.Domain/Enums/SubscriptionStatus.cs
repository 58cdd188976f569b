namespace Cyvidex.Domain.Enums;

/// <summary>
/// Subscription states with explicit values 0 to 4, with Trialing first.
/// </summary>
public enum SubscriptionStatus
{
    Trialing = 0,
    Active = 1,
    PastDue = 2,
    Canceled = 3,
    Incomplete = 4,
}
