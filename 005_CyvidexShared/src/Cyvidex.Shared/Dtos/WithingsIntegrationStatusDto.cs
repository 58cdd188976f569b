/*
 * Reports Withings connection state, connection and last-sync times, and an optional last error.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WithingsIntegrationStatusDto(
    IntegrationStatus Status,
    bool Connected,
    DateTimeOffset? ConnectedAt,
    DateTimeOffset? LastSyncAt,
    string? LastError);
