/*
 * Records that carry access-control data: a connector and its devices grouped into one overview, a
 * connector registration request and its result, and recently presented card ids.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// The last three parameters have defaults, so callers may omit version and update details, and
/// UpdateState is then Unknown.
/// </summary>
public sealed record ConnectorDto(
    Guid Id,
    string Name,
    AccessConnectivityStatus Status,
    DateTimeOffset? LastSeenAt,
    bool Online,
    string? InstalledVersion = null,
    ConnectorUpdateState UpdateState = ConnectorUpdateState.Unknown,
    string? LastUpdateError = null);

public sealed record AccessDeviceDto(
    Guid Id,
    string VendorDeviceId,
    string Label,
    string? Location,
    AccessConnectivityStatus Status,
    DateTimeOffset? LastSeenAt);

public sealed record AccessControlOverviewDto(
    ConnectorDto Connector,
    IReadOnlyList<AccessDeviceDto> Devices);

public sealed record RegisterConnectorRequest(string Name);

public sealed record ConnectorRegistrationDto(
    Guid ConnectorId,
    string Token,
    string AppSettingsJson);

public sealed record RecentCardDto(string CardId, DateTimeOffset PresentedAt);
