/*
 * Two immutable records describe a beauty intake, one for reading it and one for creating or
 * updating it; their fields match except for the profile type.
 */
namespace Cyvidex.Shared.Dtos;

using Cyvidex.Domain.Enums;

/// <summary>
/// PreferredPractitionerUserId is nullable, so an intake can be sent without naming a practitioner.
/// </summary>
public record BeautyIntakeDto(
    BeautyIntakeProfileDto Profile,
    IReadOnlyList<BeautyService> Services,
    bool TreatmentConsentGranted,
    bool PatchTestConsentGranted,
    Guid? PreferredPractitionerUserId);

public record BeautyIntakeUpsertDto(
    BeautyIntakeProfileUpsertDto Profile,
    IReadOnlyList<BeautyService> Services,
    bool TreatmentConsentGranted,
    bool PatchTestConsentGranted,
    Guid? PreferredPractitionerUserId);
