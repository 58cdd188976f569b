/*
 * Declares the invite-link operations: for an organization's link and for a neutral link, read the
 * current one, rotate it (the organization's with a default role) or revoke it, each change naming
 * the acting user; then preview or claim a link by its token.
 */
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Data.Services;

public interface IInviteLinkService
{
    Task<InviteLink?> GetForOrgAsync(Guid organizationId, CancellationToken ct);
    Task<InviteLink?> GetNeutralAsync(CancellationToken ct);
    Task<InviteLink> RotateForOrgAsync(Guid organizationId, OrgRole defaultRole, Guid actorUserId, CancellationToken ct);
    Task<InviteLink> RotateNeutralAsync(Guid actorUserId, CancellationToken ct);
    Task RevokeForOrgAsync(Guid organizationId, Guid actorUserId, CancellationToken ct);
    Task RevokeNeutralAsync(Guid actorUserId, CancellationToken ct);
    Task<InviteLink?> PreviewAsync(string token, CancellationToken ct);
    Task<InviteLink?> ClaimAsync(string token, Guid userId, CancellationToken ct);
}
