using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A content block on a <see cref="SitePage" />; its content and layout are stored as JSON.</summary>
public class SiteBlock : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid PageId { get; set; }
    public string Type { get; set; } = string.Empty;
    public int Order { get; set; }
    public bool IsEnabled { get; set; }
    public string? Content { get; set; }
    public string? Layout { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
