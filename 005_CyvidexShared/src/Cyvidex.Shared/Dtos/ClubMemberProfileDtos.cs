namespace Cyvidex.Shared.Dtos;

/// <summary>Lightweight picker row for a coach.</summary>
public record ClubCoachPickerDto(
    Guid UserId,
    string DisplayName);

/// <summary>Profile read shape.</summary>
public record ClubMemberProfileDto(
    Guid MemberUserId,
    DateOnly? DateOfBirth,
    string? EmergencyContactName,
    string? EmergencyContactPhone,
    string? InterestsOtherNote);

/// <summary>Save body — every field optional.</summary>
public record ClubMemberProfileUpsertDto(
    DateOnly? DateOfBirth,
    string? EmergencyContactName,
    string? EmergencyContactPhone,
    string? InterestsOtherNote);
