using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>The auto-update policy for access-control connectors: whether updates roll out, optionally pinned to one version.</summary>
public class ConnectorUpdatePolicy : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public bool Enabled { get; set; }
    public string? PinnedVersion { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
