namespace Cyvidex.Domain.Enums;

/// <summary>
/// Billing intervals: Monthly is the zero default and Annual is one.
/// </summary>
public enum BillingCadence
{
    Monthly,
    Annual,
}
