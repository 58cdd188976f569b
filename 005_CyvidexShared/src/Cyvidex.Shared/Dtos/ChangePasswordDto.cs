/*
 * Sealed record whose only value is the new password string.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record ChangePasswordDto(string NewPassword);
