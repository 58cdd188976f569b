/*
 * Immutable records for a release announcement's request and its outcome counts.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record AnnounceReleaseRequestDto(string Version, string? Changelog, string? ReleaseUrl);

/// <summary>
/// SuppressedCount is optional and defaults to 0.
/// </summary>
public sealed record AnnounceReleaseResultDto(bool Skipped, string? SkipReason, int RecipientCount, int SentCount, int FailedCount, int SuppressedCount = 0);
