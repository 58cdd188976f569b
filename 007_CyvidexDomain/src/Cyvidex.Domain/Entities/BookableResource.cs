/*
 * Describes a resource an organization can reserve, with a kind, a capacity and an Active flag.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A room, chair or piece of equipment an organization books alongside appointments.</summary>
public class BookableResource : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public string Name { get; set; } = string.Empty;
    public ResourceKind Kind { get; set; }
    /// <summary>
    /// Capacity is a plain int with no range check in this type.
    /// </summary>
    public int Capacity { get; set; }
    /// <summary>
    /// A flag only; nothing in this type filters on it.
    /// </summary>
    public bool Active { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
