/*
 * Records one access attempt at an organization as a persisted entity with audit and soft-delete
 * fields; Id is assigned at construction.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>One access attempt at an organization's device: which member / credential, the result and why.</summary>
public class AccessEvent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid? DeviceId { get; set; }
    /// <summary>
    /// Device, user and credential ids are all nullable, so an attempt can be stored even when none
    /// of them is known.
    /// </summary>
    public Guid? UserId { get; set; }
    public Guid? CredentialId { get; set; }
    public AccessResult Result { get; set; }
    /// <summary>
    /// Optional free-text reason; OccurredAt keeps the attempt time apart from the row's CreatedAt.
    /// </summary>
    public string? Reason { get; set; }
    public DateTimeOffset OccurredAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
