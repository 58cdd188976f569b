namespace Cyvidex.Domain.Enums;

/// <summary>
/// Payment methods, from Card at zero to PayAtOffice at four.
/// </summary>
public enum PaymentMethod
{
    Card,
    SepaDirectDebit,
    PayPal,
    Invoice,
    PayAtOffice,
}
