/*
 * Defines one page of a website: a key, a route, an order, an optional title and meta description,
 * and an enabled flag.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A page of a <see cref="Website" />, identified within the site by its page key.</summary>
public class SitePage : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    public string Key { get; set; } = string.Empty;
    /// <summary>
    /// Route is a separate string from Key.
    /// </summary>
    public string Route { get; set; } = string.Empty;
    public int Order { get; set; }
    public string? Title { get; set; }
    public string? MetaDescription { get; set; }
    /// <summary>
    /// A bool with no initializer, so a new page starts disabled.
    /// </summary>
    public bool IsEnabled { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
