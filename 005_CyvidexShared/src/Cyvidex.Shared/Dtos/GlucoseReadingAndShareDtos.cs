/*
 * Immutable positional records describing a glucose integration's connection state, single
 * readings with high and low flags, the newest reading with sync status, and share grants to a
 * user or organization.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record GlucoseIntegrationStatusDto(
    IntegrationProvider Provider,
    IntegrationStatus Status,
    bool Connected,
    DateTimeOffset? ConnectedAt,
    DateTimeOffset? LastSyncAt,
    string? LastError);

public record GlucoseReadingDto(
    DateTimeOffset MeasuredAt,
    int ValueMgPerDl,
    GlucoseTrend Trend,
    GlucoseSource Source,
    bool IsHigh,
    bool IsLow);

/// <summary>
/// Latest is nullable, so this can report status and last sync time with no reading.
/// </summary>
public record GlucoseLatestDto(
    GlucoseReadingDto? Latest,
    IntegrationStatus Status,
    DateTimeOffset? LastSyncAt);

public record GlucoseShareDto(
    Guid Id,
    Guid? SharedWithUserId,
    string? SharedWithUserDisplayName,
    Guid? SharedWithOrganizationId,
    string? SharedWithOrganizationName,
    PlanSharePermission Permission);

/// <summary>
/// Permission defaults to Read when the caller omits it.
/// </summary>
public record GlucoseShareCreateDto(Guid? SharedWithUserId, Guid? SharedWithOrganizationId, PlanSharePermission Permission = PlanSharePermission.Read);
