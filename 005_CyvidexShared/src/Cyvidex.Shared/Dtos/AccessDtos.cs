/*
 * Immutable records that carry access-control data: each member holds its nested credentials, an
 * enrollment request names a user and credential type, and event log entries record results.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record AccessCredentialDto(
    Guid Id,
    AccessCredentialType Type,
    AccessCredentialStatus Status,
    AccessProvisioningState ProvisioningState,
    DateTimeOffset? ValidFrom,
    DateTimeOffset? ValidTo);

/// <summary>
/// Entitlement is a flag plus an optional end time, and the member's credentials travel nested in
/// Credentials.
/// </summary>
public sealed record AccessMemberDto(
    Guid UserId,
    string? DisplayName,
    bool Entitled,
    DateTimeOffset? EntitledUntil,
    IReadOnlyList<AccessCredentialDto> Credentials);

public sealed record EnrollCredentialRequest(Guid UserId, AccessCredentialType Type, string? RawValue);

/// <summary>
/// Member, device and credential type are nullable, so an entry can be logged without them.
/// </summary>
public sealed record AccessEventLogDto(
    Guid Id,
    DateTimeOffset OccurredAt,
    string? MemberName,
    string? DeviceLabel,
    AccessCredentialType? CredentialType,
    AccessResult Result,
    string? Reason);
