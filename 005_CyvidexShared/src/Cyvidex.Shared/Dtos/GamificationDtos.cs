/*
 * Records one achievement earned by a user at a given time, with its achievement details embedded.
 */
namespace Cyvidex.Shared.Dtos;

public record EarnedAchievementDto(
    Guid Id,
    Guid UserId,
    Guid AchievementId,
    DateTimeOffset EarnedAt,
    AchievementDto Achievement);
