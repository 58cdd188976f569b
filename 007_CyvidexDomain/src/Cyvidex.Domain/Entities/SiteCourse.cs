/*
 * Lists one course on a website, linked by WebsiteId, with an optional icon, quote and detail
 * text.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A course listed on a <see cref="Website" />.</summary>
public class SiteCourse : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    public string? Icon { get; set; }
    public string? Quote { get; set; }
    public string? DetailDescriptions { get; set; }
    /// <summary>
    /// Defaults to true, so a new course is included unless this is set to false.
    /// </summary>
    public bool IncludeInScheduler { get; set; } = true;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
