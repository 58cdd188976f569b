/*
 * Stores the header of a training plan: its owning user, an optional target organization, a name,
 * an optional description and a visibility. Exercise lines are separate rows that point back to it
 * by TrainingPlanId.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A training plan authored by a user, optionally for one organization, with its ordered exercises.</summary>
public class TrainingPlan : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OwnerUserId { get; set; }
    public Guid? ForOrganizationId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public PlanVisibility Visibility { get; set; }

    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    /// <summary>
    /// This is mapped as a row version, so the database sets it and EF Core rejects an update made
    /// from a copy that is out of date. The null! initializer only silences the nullable warning
    /// until EF Core fills it.
    /// </summary>
    public byte[] RowVersion { get; set; } = null!;
}
