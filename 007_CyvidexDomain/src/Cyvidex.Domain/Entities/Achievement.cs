/*
 * Defines an earnable award with a slug, display texts, icon key, tier and criterion string, plus
 * audit and soft-delete fields.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A gamification award definition a user can earn.</summary>
public class Achievement : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string Slug { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string IconKey { get; set; } = string.Empty;
    public AchievementTier Tier { get; set; }
    /// <summary>
    /// Criterion is a plain string; nothing in this type interprets or checks it.
    /// </summary>
    public string Criterion { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
