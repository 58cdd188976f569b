using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Read model for a member's hair intake profile.</summary>
public record HairIntakeProfileDto(
    Guid MemberUserId,
    DateOnly? DateOfBirth,
    HairType? HairType,
    string? AllergiesNote,
    string? PreferencesNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);

/// <summary>User-editable fields of a hair intake profile (every field is nullable).</summary>
public record HairIntakeProfileUpsertDto(
    DateOnly? DateOfBirth,
    HairType? HairType,
    string? AllergiesNote,
    string? PreferencesNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);

/// <summary>Read model for a member's hair intake.</summary>
public record HairIntakeDto(
    HairIntakeProfileDto Profile,
    IReadOnlyList<HairService> Services,
    bool TreatmentConsentGranted,
    bool PatchTestConsentGranted,
    Guid? PreferredStylistUserId);

/// <summary>User-editable fields of a member's hair intake.</summary>
public record HairIntakeUpsertDto(
    HairIntakeProfileUpsertDto Profile,
    IReadOnlyList<HairService> Services,
    bool TreatmentConsentGranted,
    bool PatchTestConsentGranted,
    Guid? PreferredStylistUserId);
