using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

// An invite link, for listing existing links and confirming a freshly created one.
public record InviteLinkDto(
    Guid Id,
    string Token,
    Guid? OrganizationId,
    OrganizationKind? Kind,
    string? OrganizationName,
    OrgRole? DefaultRole,
    int RedemptionCount,
    DateTimeOffset CreatedAt,
    DateTimeOffset? RevokedAt);

// What an invite shows before it is accepted.
public record InvitePreviewDto(
    Guid? OrganizationId,
    OrganizationKind? Kind,
    string? OrganizationName,
    OrgRole? DefaultRole,
    bool IsNeutral);

// Returned once an invite has actually been consumed.
public record InviteClaimResultDto(
    Guid? OrganizationId,
    OrganizationKind? Kind,
    string? OrganizationName,
    OrgRole? DefaultRole);
