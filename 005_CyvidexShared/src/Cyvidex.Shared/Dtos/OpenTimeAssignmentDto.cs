/*
 * Open time span with its item assignments, each carrying a sequence number, service, staff user,
 * start, end and resource ids.
 */
namespace Cyvidex.Shared.Dtos;

public record OpenTimeItemAssignmentDto(
    int Sequence,
    Guid BookableServiceId,
    Guid StaffUserId,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    IReadOnlyList<Guid> ResourceIds);

public record OpenTimeDto(
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    IReadOnlyList<OpenTimeItemAssignmentDto> ItemAssignments);
