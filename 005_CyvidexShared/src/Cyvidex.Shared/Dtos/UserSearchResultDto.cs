/*
 * Record for one user search hit: id, display name and email.
 */
namespace Cyvidex.Shared.Dtos;

public record UserSearchResultDto(Guid Id, string DisplayName, string Email);
