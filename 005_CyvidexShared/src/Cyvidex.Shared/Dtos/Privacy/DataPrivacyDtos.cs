/*
 * Result records for privacy export and deletion requests, each with a success flag and an
 * optional error code.
 */
using System.ComponentModel.DataAnnotations;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos.Privacy;

/// <summary>
/// Can also carry an existing request id and a retry delay.
/// </summary>
public sealed record RequestExportResult(
    bool Success,
    DataExportRequestDto? Request,
    string? ErrorCode,
    Guid? ExistingId,
    TimeSpan? RetryAfter);

public sealed record RequestDeletionResult(
    bool Success,
    AccountDeletionRequestDto? Request,
    string? ErrorCode,
    IReadOnlyList<BlockingOrgDto>? BlockingOrgs);
