using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One activity signal of a user (app heartbeat, completed workout, attended appointment ...).</summary>
public class UserActivityEvent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public UserActivityKind Kind { get; set; }

    /// <summary>When the activity happened, in UTC.</summary>
    public DateTime OccurredAt { get; set; }
    /// <summary>
    /// OccurredAt above is a DateTime, unlike these DateTimeOffset audit fields. Its Kind is not
    /// checked, so whoever sets it has to pass UTC.
    /// </summary>
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
