/*
 * Immutable records carrying studio data: organization totals with a list of recent clients,
 * client and trainer-picker entries, and a member's fitness profile.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// The paid-invoice total is an integer count of cents, to be read together with Currency.
/// </summary>
public record PtStudioStatsDto(
    Guid OrganizationId,
    string OrganizationName,
    int ClientCount,
    int ActiveSubscriptionCount,
    int InvoicePaidLast30dCents,
    string Currency,
    IReadOnlyList<PtClientDto> RecentClients);

public record PtClientDto(
    Guid UserId,
    string DisplayName,
    string Email,
    DateTimeOffset JoinedAt);

public record PtTrainerPickerDto(Guid UserId, string DisplayName);

/// <summary>
/// Every field except MemberUserId is nullable, so a profile can be partly filled.
/// </summary>
public record PtFitnessProfileDto(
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
