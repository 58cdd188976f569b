/*
 * Minimal record pairing a user id with a display name.
 */
namespace Cyvidex.Shared.Dtos;

public record SalonStaffPickerDto(Guid UserId, string DisplayName);
