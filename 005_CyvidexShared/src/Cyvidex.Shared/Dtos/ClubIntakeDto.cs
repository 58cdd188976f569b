using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>A member's club intake as returned to the client: the profile, the planned
/// activities, the Code-of-Conduct / media-consent flags and an optional preferred coach.</summary>
public record ClubIntakeDto(
    ClubMemberProfileDto Profile,
    IReadOnlyList<ClubActivity> Activities,
    bool CodeOfConductGranted,
    bool MediaConsentGranted,
    Guid? PreferredCoachUserId);
