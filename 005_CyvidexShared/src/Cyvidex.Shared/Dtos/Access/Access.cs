/*
 * Immutable positional records carrying a caller's credential details, one revealed credential
 * string, and a connector update policy.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record MyAccessDto(
    Guid CredentialId,
    AccessCredentialType Type,
    AccessCredentialStatus Status,
    AccessProvisioningState ProvisioningState,
    DateTimeOffset? ValidFrom,
    DateTimeOffset? ValidTo);

public sealed record RevealCredentialDto(string Value);

public sealed record ConnectorUpdatePolicyDto(
    bool Enabled,
    string? PinnedVersion);

/// <summary>
/// Has the same fields as ConnectorUpdatePolicyDto but is a separate type, so the two never compare
/// equal and must be converted explicitly.
/// </summary>
public sealed record SetConnectorUpdatePolicyRequest(
    bool Enabled,
    string? PinnedVersion);
