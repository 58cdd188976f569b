using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A user's saved dashboard tile layout for one scope and breakpoint; the tiles are stored as JSON.</summary>
public class DashboardLayout : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public string Scope { get; set; } = string.Empty;
    public string BreakpointKey { get; set; } = string.Empty;
    public string ItemsJson { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
