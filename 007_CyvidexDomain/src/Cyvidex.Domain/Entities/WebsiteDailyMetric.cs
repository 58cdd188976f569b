/*
 * Holds the page view and visit totals of one website for one calendar day, identified by
 * WebsiteId and Date.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>Page views and visits of a <see cref="Website" /> aggregated per day.</summary>
public class WebsiteDailyMetric : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    /// <summary>
    /// DateOnly carries no time zone, so the code that fills it decides which zone's day each count
    /// belongs to.
    /// </summary>
    public DateOnly Date { get; set; }
    public int PageViews { get; set; }
    public int Visits { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
