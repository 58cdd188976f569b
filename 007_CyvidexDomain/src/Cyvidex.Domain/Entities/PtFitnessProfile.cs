/*
 * Holds one member's fitness intake at one PT studio, keyed by OrganizationId and MemberUserId, so
 * the same user can have separate profiles at different organizations. Every intake field is
 * nullable, so a profile can be saved before the intake is complete.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's personal-training intake fitness profile within one PT studio.</summary>
public class PtFitnessProfile : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public DateOnly? DateOfBirth { get; set; }
    public FitnessGoal? Goal { get; set; }
    public ExperienceLevel? ExperienceLevel { get; set; }
    /// <summary>
    /// Training days per week as a nullable int.
    /// </summary>
    public int? WeeklyTrainingDays { get; set; }
    /// <summary>
    /// Body measures are decimals in the units their names carry (cm, kg and percent), for example
    /// 72.5 kg.
    /// </summary>
    public decimal? HeightCm { get; set; }
    public decimal? BaselineWeightKg { get; set; }
    public decimal? BaselineBodyFatPct { get; set; }
    public string? MedicalConditionsNote { get; set; }
    public string? EmergencyContactName { get; set; }
    public string? EmergencyContactPhone { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
