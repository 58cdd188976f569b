/*
 * Pairs each spa intake record with an upsert variant: the profile DTO adds the member's user id,
 * which its upsert form leaves out, and every profile field may be null.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record SpaIntakeProfileDto(
    Guid MemberUserId,
    DateOnly? DateOfBirth,
    SkinType? SkinType,
    string? AllergiesNote,
    string? PreferencesNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);

public record SpaIntakeProfileUpsertDto(
    DateOnly? DateOfBirth,
    SkinType? SkinType,
    string? AllergiesNote,
    string? PreferencesNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);

/// <summary>
/// Bundles a profile with the chosen services, two consent flags and an optional preferred
/// practitioner id.
/// </summary>
public record SpaIntakeDto(
    SpaIntakeProfileDto Profile,
    IReadOnlyList<SpaService> Services,
    bool TreatmentConsentGranted,
    bool PatchTestConsentGranted,
    Guid? PreferredPractitionerUserId);

/// <summary>
/// Has the same fields as SpaIntakeDto but nests the profile record that has no user id.
/// </summary>
public record SpaIntakeUpsertDto(
    SpaIntakeProfileUpsertDto Profile,
    IReadOnlyList<SpaService> Services,
    bool TreatmentConsentGranted,
    bool PatchTestConsentGranted,
    Guid? PreferredPractitionerUserId);
