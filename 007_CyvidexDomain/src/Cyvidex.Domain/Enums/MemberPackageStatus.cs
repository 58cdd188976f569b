namespace Cyvidex.Domain.Enums;

/// <summary>
/// Member package states: Active is zero and Cancelled is one.
/// </summary>
public enum MemberPackageStatus
{
    Active,
    Cancelled,
}
