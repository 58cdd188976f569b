/*
 * Stores a scheduled club event with title, optional description, time window, optional location
 * and optional capacity, plus audit and soft-delete fields.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>An event a club organization schedules and members register for.</summary>
public class ClubEvent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTimeOffset StartsAt { get; set; }
    public DateTimeOffset EndsAt { get; set; }
    public string? Location { get; set; }
    /// <summary>
    /// Nullable; null leaves the number of places unset.
    /// </summary>
    public int? Capacity { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    public byte[] RowVersion { get; set; } = null!;
}
