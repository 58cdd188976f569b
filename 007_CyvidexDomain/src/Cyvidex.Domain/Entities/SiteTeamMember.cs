/*
 * Shows one team member on a website, with a required Name, an optional last name, position and
 * short text, an expert flag and a display order.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A team member shown on a <see cref="Website" />.</summary>
public class SiteTeamMember : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? LastName { get; set; }
    public string? Position { get; set; }
    public string? ShortDescription { get; set; }
    /// <summary>
    /// The photo is referenced only by this nullable id, not by a navigation property.
    /// </summary>
    public Guid? ImageMediaId { get; set; }
    public bool Expert { get; set; }
    public int Order { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
