/*
 * Carries one invoice tied to a subscription, with its amount as integer cents.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record InvoiceDto(
    Guid Id,
    Guid SubscriptionId,
    int AmountCents,
    string Currency,
    DateTimeOffset IssuedAt,
    DateTimeOffset? PaidAt,
    InvoiceStatus Status);
