/*
 * Carries a gym member's fitness profile input. Every field is nullable, so a client can send any
 * subset of values.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record GymFitnessProfileUpsertDto(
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
