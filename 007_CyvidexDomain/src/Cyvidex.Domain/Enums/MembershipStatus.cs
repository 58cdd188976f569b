namespace Cyvidex.Domain.Enums;

/// <summary>
/// Membership states: Active 0, Suspended 1, Left 2.
/// </summary>
public enum MembershipStatus
{
    Active,
    Suspended,
    Left,
}
