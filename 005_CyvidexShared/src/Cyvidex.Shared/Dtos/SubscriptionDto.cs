using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Subscription information.
/// </summary>
public record SubscriptionDto(
    Guid Id,
    Guid OrganizationId,
    Guid PriceTierId,
    SubscriptionStatus Status,
    DateTimeOffset? CurrentPeriodStart,
    DateTimeOffset? CurrentPeriodEnd);
