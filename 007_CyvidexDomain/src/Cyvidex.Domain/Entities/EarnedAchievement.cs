/*
 * Records that a user earned one achievement. UserId and AchievementId point to other records by
 * id only, and EarnedAt keeps the time it was earned apart from the CreatedAt audit time.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>An <see cref="Entities.Achievement" /> a user has earned, and when.</summary>
public class EarnedAchievement : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public Guid AchievementId { get; set; }
    public DateTimeOffset EarnedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
