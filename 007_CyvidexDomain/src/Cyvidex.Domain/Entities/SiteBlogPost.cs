using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A blog post of a <see cref="Website" />, addressed within the site by its slug.</summary>
public class SiteBlogPost : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    public string Slug { get; set; } = string.Empty;
    public string? Info { get; set; }
    public string? Quote { get; set; }
    public string? DetailDescriptions { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
