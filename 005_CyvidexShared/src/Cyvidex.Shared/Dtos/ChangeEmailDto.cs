/*
 * Immutable record carrying only the new email address for an email change.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record ChangeEmailDto(string NewEmail);
