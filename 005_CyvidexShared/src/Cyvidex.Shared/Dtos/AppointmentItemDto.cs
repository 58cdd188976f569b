/*
 * One booked service line with its staff, time window, captured price and add-ons.
 */
namespace Cyvidex.Shared.Dtos;

/// <summary>
/// The last two parameters default to false and null, so callers may leave them out.
/// </summary>
public record AppointmentItemDto(
    Guid Id,
    int Sequence,
    Guid BookableServiceId,
    string ServiceNameSnapshot,
    Guid StaffUserId,
    string? StaffDisplayName,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    int DurationMinutesSnapshot,
    long PriceCentsSnapshot,
    string Currency,
    IReadOnlyList<AppointmentItemAddOnDto> AddOns,
    bool IsCovered = false,
    Guid? CoveredByMemberPackageId = null);
