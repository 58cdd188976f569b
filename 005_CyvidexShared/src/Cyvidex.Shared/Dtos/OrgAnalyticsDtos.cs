/*
 * Immutable records carrying organization analytics: recent members, booking and subscription
 * counts, an audit feed, and per-organization summary rows with totals.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record OrgRecentMemberDto(Guid UserId, string DisplayName, DateTimeOffset JoinedAt, DateTimeOffset? LastActiveAt = null);

public record BookingVolumeDto(int UpcomingCount, int Last30dCount);

public record ActiveSubscriptionsDto(int Count);

public record AuditFeedDto(IReadOnlyList<AuditFeedItemDto> Items);

public record AuditFeedItemDto(DateTimeOffset At, string Action, string Summary);

/// <summary>
/// Revenue is held as a whole number of cents beside a separate currency string rather than as a
/// decimal amount.
/// </summary>
public record OrgSummaryRowDto(Guid OrgId, string Name, OrganizationKind Kind, int Headcount, int ActiveCount, int StaffCount, long RevenueCents, string Currency, int UpcomingBookings);

public record OrgsTotalsDto(long RevenueCents, string Currency, int UpcomingBookings, int OrgCount);
