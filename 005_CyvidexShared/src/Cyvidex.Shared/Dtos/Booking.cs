/*
 * Defines immutable records for passing appointments with their items, and appointment status
 * changes.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record AppointmentDto(
    Guid Id,
    Guid OrganizationId,
    Guid CustomerUserId,
    string CustomerDisplayName,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    AppointmentStatus Status,
    Guid? PrimaryStaffUserId,
    string PrimaryStaffDisplayName,
    string? Notes,
    long TotalPriceCents,
    string Currency,
    byte[] RowVersion,
    IReadOnlyList<AppointmentItemDto> Items);

/// <summary>
/// Pairs a new status with RowVersion bytes, the same field carried on AppointmentDto.
/// </summary>
public record AppointmentStatusUpdateDto(AppointmentStatus Status, byte[] RowVersion);
