/*
 * Day pass states, with PendingPayment as the zero default and Expired at four.
 */
namespace Cyvidex.Domain.Enums;

public enum DayPassStatus
{
    PendingPayment,
    Active,
    Voided,
    Refunded,
    Expired,
}
