/*
 * Holds the password and display name for claiming an account.
 */
namespace Cyvidex.Shared.Dtos;

public record ClaimAccountDto(string Password, string DisplayName);
