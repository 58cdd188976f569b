/*
 * Defines an immutable leaderboard row holding rank, user identity, session totals and an optional
 * last-session time.
 */
namespace Cyvidex.Shared.Dtos;

public record LeaderboardEntryDto(
    int Rank,
    System.Guid UserId,
    string DisplayName,
    int CompletedSessions,
    int TotalSetsCompleted,
    System.DateTimeOffset? LastSessionAt);
