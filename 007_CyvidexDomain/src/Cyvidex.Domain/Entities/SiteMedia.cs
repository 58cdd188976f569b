/*
 * Describes one media file of a website: its blob path, its content type and optional alt text.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>An uploaded media file of a <see cref="Website" />, stored as a blob.</summary>
public class SiteMedia : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    /// <summary>
    /// A navigation property marked null!, so it is non-null by declaration but stays unset until
    /// it is assigned, and WebsiteId holds the plain key.
    /// </summary>
    public Website Website { get; set; } = null!;
    public string BlobPath { get; set; } = string.Empty;
    public string ContentType { get; set; } = string.Empty;
    public string? Alt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
