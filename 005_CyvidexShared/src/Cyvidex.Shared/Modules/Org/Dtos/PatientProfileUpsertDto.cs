/*
 * Carries optional patient insurance, birth date, medical notes and emergency contact; every field
 * is nullable.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PatientProfileUpsertDto(
    string? InsuranceCarrier,
    string? InsuranceMemberId,
    DateOnly? DateOfBirth,
    string? AllergiesNote,
    string? ConditionsNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);
