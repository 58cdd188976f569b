namespace Cyvidex.Domain.Enums;

/// <summary>
/// Invoice states, from Draft at zero to Uncollectible at four.
/// </summary>
public enum InvoiceStatus
{
    Draft,
    Open,
    Paid,
    Void,
    Uncollectible,
}
