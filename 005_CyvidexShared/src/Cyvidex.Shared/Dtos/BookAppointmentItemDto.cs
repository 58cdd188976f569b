namespace Cyvidex.Shared.Dtos;

/// <summary>Multi-service booking: a single line in a book-request.</summary>
public record BookAppointmentItemDto(Guid BookableServiceId, IReadOnlyList<Guid> AddOnIds, Guid? StaffUserId);
