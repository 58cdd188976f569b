namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Claim-account result.
/// </summary>
public enum ClaimAccountResult
{
    /// <summary>
    /// Success is 0, which is the default value, so an unset result reads as Success.
    /// </summary>
    Success = 0,
    BadToken = 1,
    Expired = 2,
    AlreadyClaimed = 3,
    EmailExists = 4,
    WeakPassword = 5,
    InvalidInput = 6,
}

/// <summary>
/// Outcome of a read against the org website. <see cref="Found"/> is the only success case.
/// </summary>
public enum OrgWebsiteOutcome
{
    /// <summary>
    /// Found is 0, so default(OrgWebsiteOutcome) reads as the success case.
    /// </summary>
    Found = 0,
    NotEntitled = 1,
    NoWebsite = 2,
    Forbidden = 3,
}

/// <summary>
/// Outcome of an attempt to leave an organisation.
/// </summary>
public enum LeaveOrgOutcome
{
    Success = 0,
    ActiveSubscription = 1,
    LastAdmin = 2,
    NotMember = 3,
}

/// <summary>
/// Reason a marketplace sync could not be propagated.
/// </summary>
public enum MarketplaceSyncFailureReason
{
    /// <summary>
    /// An unset reason defaults to Unconfigured, not Unknown.
    /// </summary>
    Unconfigured = 0,
    CredentialRejected = 1,
    EntitlementRejected = 2,
    Unknown = 3,
}

/// <summary>
/// Order-by direction.
/// </summary>
public enum SortDirection
{
    /// <summary>
    /// default(SortDirection) is Ascending.
    /// </summary>
    Ascending = 0,
    Descending = 1,
}

/// <summary>
/// Source of a calendar entry.
/// </summary>
public enum CalendarEntrySource
{
    /// <summary>Appointment between a practitioner and a client.</summary>
    Appointment,

    /// <summary>Physiotherapy treatment session.</summary>
    PtSession,

    /// <summary>Club event.</summary>
    ClubEvent,
}
