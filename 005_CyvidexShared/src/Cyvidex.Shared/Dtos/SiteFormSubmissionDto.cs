using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Lightweight projection of a relayed form submission for the dashboard inbox.
/// The raw PayloadJson is forwarded but not parsed — the modal renders it as-is.
/// </summary>
public sealed record SiteFormSubmissionDto(
    Guid Id,
    Guid? PageId,
    Guid? BlockId,
    string FormName,
    string? SubmitterName,
    string? SubmitterEmail,
    string? SubmitterPhone,
    string? PayloadJson,
    SiteFormSubmissionStatus Status,
    DateTimeOffset CreatedAt,
    bool ConsentGiven,
    string? ConsentText,
    DateTimeOffset? ConsentAt);
