using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One recorded page view on a <see cref="Website" />, the raw input of the website analytics.</summary>
public class WebsitePageView : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    public string Path { get; set; } = string.Empty;
    public string? Referrer { get; set; }
    public DeviceType DeviceType { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
