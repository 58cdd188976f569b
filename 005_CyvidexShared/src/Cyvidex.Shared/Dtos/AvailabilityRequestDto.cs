/*
 * Request record: one date, a slot granularity in minutes, and items naming a service, add-on ids
 * and optional staff.
 */
namespace Cyvidex.Shared.Dtos;

public record AvailabilityItemDto(Guid BookableServiceId, IReadOnlyList<Guid> AddOnIds, Guid? StaffUserId);

public record AvailabilityRequestDto(DateOnly Date, int GranularityMinutes, IReadOnlyList<AvailabilityItemDto> Items);
