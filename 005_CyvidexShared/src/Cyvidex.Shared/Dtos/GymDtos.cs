/*
 * Immutable records that carry gym data: a creation request, a gym view with a fee percentage, and
 * a member's fitness profile whose measurements may be absent.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record GymCreateDto(string Name, string Slug, string Description)
{
    /// <summary>
    /// Set through an object initializer, not the constructor; if omitted, it takes the enum's
    /// default value.
    /// </summary>
    public OrganizationKind Kind { get; init; }
}

/// <summary>
/// A caller that leaves out the fee gets 0m.
/// </summary>
public record GymDto(Guid Id, string Name, string Slug, string Description, decimal ApplicationFeePercent = 0m);

/// <summary>Xergym fitness profile header.</summary>
public record GymFitnessProfileDto(
    Guid MemberUserId,
    DateOnly? DateOfBirth,
    FitnessGoal? Goal,
    ExperienceLevel? ExperienceLevel,
    int? WeeklyTrainingDays,
    decimal? HeightCm,
    decimal? BaselineWeightKg,
    decimal? BaselineBodyFatPct,
    string? MedicalConditionsNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);
