/*
 * Pairs the real user with the acting user, plus an impersonation flag.
 */
namespace Cyvidex.Shared.Dtos;

public record DevWhoAmIUserDto(Guid Id, string DisplayName, string Email);

public record DevWhoAmIDto(DevWhoAmIUserDto Real, DevWhoAmIUserDto Acting, bool IsImpersonating);
