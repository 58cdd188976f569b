/*
 * Immutable record of a data export request, where the ready time, expiry, download link and size
 * may each be null.
 */
namespace Cyvidex.Shared.Dtos.Privacy;

public sealed record DataExportRequestDto(
    Guid Id,
    string Status,
    DateTimeOffset RequestedAt,
    DateTimeOffset? ReadyAt,
    DateTimeOffset? ExpiresAt,
    string? DownloadUrl,
    long? SizeBytes);
