/*
 * Keeps one user's medical details as data, linked only by UserId. Every field beyond the ids and
 * the audit stamps is nullable, so a profile can be created empty and filled in later.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A patient's medical profile: insurance, date of birth, allergies, conditions and emergency contact.</summary>
public class PatientProfile : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public string? InsuranceCarrier { get; set; }
    public string? InsuranceMemberId { get; set; }
    /// <summary>
    /// DateOnly holds the birth date without a time or an offset.
    /// </summary>
    public DateOnly? DateOfBirth { get; set; }
    /// <summary>
    /// Allergies and conditions are free-text notes, not structured lists.
    /// </summary>
    public string? AllergiesNote { get; set; }
    public string? ConditionsNote { get; set; }
    public string? EmergencyContactName { get; set; }
    public string? EmergencyContactPhone { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
