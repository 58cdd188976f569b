/*
 * Immutable record of an account deletion request, with its request time, scheduled time and
 * cancellation link.
 */
namespace Cyvidex.Shared.Dtos.Privacy;

public sealed record AccountDeletionRequestDto(
    Guid Id,
    DateTimeOffset RequestedAt,
    DateTimeOffset ScheduledFor,
    string CancelUrl);
