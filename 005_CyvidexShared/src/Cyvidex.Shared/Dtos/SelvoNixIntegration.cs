/*
 * Two immutable records report the status of a health integration.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record HealthIntegrationStatusDto(
    IntegrationStatus Status,
    bool Connected,
    DateTimeOffset? LastSyncAt);

/// <summary>
/// Adds a nullable connection time and last error message to the fields of the record above.
/// </summary>
public record GoogleHealthIntegrationStatusDto(
    IntegrationStatus Status,
    bool Connected,
    DateTimeOffset? ConnectedAt,
    DateTimeOffset? LastSyncAt,
    string? LastError);
