using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A persisted override of a catalog feature flag, read by its <see cref="Key" />.</summary>
public class FeatureFlag : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string Key { get; set; } = string.Empty;
    public bool Enabled { get; set; }
    public Guid? UpdatedByUserId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
