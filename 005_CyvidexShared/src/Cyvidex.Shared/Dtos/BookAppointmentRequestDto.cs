namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Multi-service booking: one user picks N services for a single start-time;
/// backend serializes them through greedy fill so each gets a contiguous
/// slot. <see cref="StartsAt"/> is the start of the FIRST service's slot;
/// totals + ends-at are computed server-side.
/// </summary>
public record BookAppointmentRequestDto(
    Guid CustomerUserId,
    DateOnly Date,
    int GranularityMinutes,
    DateTimeOffset StartsAt,
    IReadOnlyList<BookAppointmentItemDto> Items,
    string? Notes);
