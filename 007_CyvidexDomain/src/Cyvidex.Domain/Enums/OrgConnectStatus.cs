namespace Cyvidex.Domain.Enums;

/// <summary>
/// OrgConnectStatus states, from None at zero to Restricted at four.
/// </summary>
public enum OrgConnectStatus
{
    None,
    Onboarding,
    Active,
    Restricted,
}
