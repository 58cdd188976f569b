using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>The club intake the client sends to create or update it: the profile,
/// the activities the trainee plans to do, the Code-of-Conduct / media-consent
/// acknowledgements, and an optional preferred coach.</summary>
public record ClubIntakeUpsertDto(
    ClubMemberProfileUpsertDto Profile,
    IReadOnlyList<ClubActivity> Activities,
    bool CodeOfConductGranted,
    bool MediaConsentGranted,
    Guid? PreferredCoachUserId);
