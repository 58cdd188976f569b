/*
 * Immutable records report an organization's connect status flags and carry an onboarding URL.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record OrgConnectStatusDto(
    OrgConnectStatus Status,
    bool HasAccount,
    bool ChargesEnabled,
    bool PayoutsEnabled,
    bool DetailsSubmitted);

public sealed record OrgConnectOnboardingDto(string Url);
