/*
 * Links a patient, a therapist and an organization in one treatment plan. The plan has a title,
 * description, goal, start date, optional end date and status, and its logged sessions reference
 * it by TreatmentPlanId.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A therapist's treatment plan for one patient within a practice organization.</summary>
public class TreatmentPlan : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid PatientUserId { get; set; }
    public Guid TherapistUserId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Goal { get; set; } = string.Empty;
    public DateTimeOffset StartDate { get; set; }
    /// <summary>
    /// Null leaves the plan open-ended, while StartDate is always required.
    /// </summary>
    public DateTimeOffset? EndDate { get; set; }
    public TreatmentPlanStatus Status { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    /// <summary>
    /// The database fills this row version, and EF Core checks it on update, so when two edits
    /// start from the same copy, the later one fails instead of overwriting the first.
    /// </summary>
    public byte[] RowVersion { get; set; } = null!;
}
