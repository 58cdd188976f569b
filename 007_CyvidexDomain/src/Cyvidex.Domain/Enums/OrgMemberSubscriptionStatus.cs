namespace Cyvidex.Domain.Enums;

/// <summary>
/// Member subscription states numbered 0 to 4, matching the values of SubscriptionStatus.
/// </summary>
public enum OrgMemberSubscriptionStatus
{
    Trialing,
    Active,
    PastDue,
    Canceled,
    Incomplete,
}
