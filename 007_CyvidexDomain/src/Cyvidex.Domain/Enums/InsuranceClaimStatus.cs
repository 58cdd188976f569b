namespace Cyvidex.Domain.Enums;

/// <summary>
/// Insurance claim states, from Draft at zero to Cancelled at five.
/// </summary>
public enum InsuranceClaimStatus
{
    Draft,
    Submitted,
    Approved,
    Paid,
    Rejected,
    Cancelled,
}
