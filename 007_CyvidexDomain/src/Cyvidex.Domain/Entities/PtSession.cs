/*
 * Books one PT session between a trainer and a member at an organization. It covers the span from
 * StartsAt to EndsAt and holds a status and optional notes.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A booked personal-training session between a trainer and a member of an organization.</summary>
public class PtSession : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public Guid TrainerUserId { get; set; }
    public DateTimeOffset StartsAt { get; set; }
    public DateTimeOffset EndsAt { get; set; }
    public PtSessionStatus Status { get; set; }
    public string? Notes { get; set; }
    /// <summary>
    /// Nullable, so a session may link one training plan or none.
    /// </summary>
    public Guid? TrainingPlanId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    /// <summary>
    /// The null! initializer silences the nullable warning while leaving the array unset until
    /// something assigns it.
    /// </summary>
    public byte[] RowVersion { get; set; } = null!;
}
