/*
 * Manages invite tokens for organizations and one neutral, organization-less scope, all through
 * the scoped DbContext with a save after each change. Rotating first revokes every unrevoked link
 * in the same scope and saves that, then inserts a fresh random token. Preview and claim find only
 * unrevoked tokens. A claim for an organization link adds a membership if the user has none, and
 * every claim bumps the redemption count.
 */
using Microsoft.EntityFrameworkCore;
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Data.Services;

public sealed class InviteLinkService : IInviteLinkService
{
    private readonly CyvidexDbContext _db;

    public InviteLinkService(CyvidexDbContext db)
    {
        _db = db;
    }

    public Task<InviteLink?> GetForOrgAsync(Guid organizationId, CancellationToken ct)
        => ActiveQuery()
            .Include(i => i.Organization)
            .FirstOrDefaultAsync(i => i.OrganizationId == organizationId, ct);

    public Task<InviteLink?> GetNeutralAsync(CancellationToken ct)
        => ActiveQuery().FirstOrDefaultAsync(i => i.OrganizationId == null, ct);

    public async Task<InviteLink> RotateForOrgAsync(Guid organizationId, OrgRole defaultRole, Guid actorUserId, CancellationToken ct)
    {
        // The revocation is saved on its own before the insert, so the old token is dead even if
        // adding the new row fails. These are two saves, not one transaction.
        await RevokeActiveAsync(i => i.OrganizationId == organizationId, actorUserId, ct);

        var row = new InviteLink
        {
            Id = EntityIds.New(),
            Token = GenerateToken(),
            OrganizationId = organizationId,
            DefaultRole = defaultRole,
            CreatedBy = actorUserId,
            CreatedAt = DateTimeOffset.UtcNow,
        };
        _db.InviteLinks.Add(row);
        await _db.SaveChangesAsync(ct);
        // Loaded untracked after the save so the caller gets Organization filled in, as
        // GetForOrgAsync's Include would give. It stays null if no organization has this id.
        row.Organization = await _db.Organizations.AsNoTracking().FirstOrDefaultAsync(o => o.Id == organizationId, ct);
        return row;
    }

    public async Task<InviteLink> RotateNeutralAsync(Guid actorUserId, CancellationToken ct)
    {
        await RevokeActiveAsync(i => i.OrganizationId == null, actorUserId, ct);

        var row = new InviteLink
        {
            Id = EntityIds.New(),
            Token = GenerateToken(),
            OrganizationId = null,
            // Neutral self-signups land without a role.
            DefaultRole = null,
            CreatedBy = actorUserId,
            CreatedAt = DateTimeOffset.UtcNow,
        };
        _db.InviteLinks.Add(row);
        await _db.SaveChangesAsync(ct);
        return row;
    }

    public Task RevokeForOrgAsync(Guid organizationId, Guid actorUserId, CancellationToken ct)
        => RevokeActiveAsync(i => i.OrganizationId == organizationId, actorUserId, ct);

    public Task RevokeNeutralAsync(Guid actorUserId, CancellationToken ct)
        => RevokeActiveAsync(i => i.OrganizationId == null, actorUserId, ct);

    /// <summary>
    /// Read-only: no redemption is counted. Returns null for unknown or revoked tokens.
    /// </summary>
    public Task<InviteLink?> PreviewAsync(string token, CancellationToken ct)
        => ActiveQuery()
            .Include(i => i.Organization)
            .FirstOrDefaultAsync(i => i.Token == token, ct);

    public async Task<InviteLink?> ClaimAsync(string token, Guid userId, CancellationToken ct)
    {
        // Revocation is the only thing checked before a claim. RedemptionCount is raised but not
        // compared with any limit here.
        var row = await _db.InviteLinks
            .Include(i => i.Organization)
            .Where(i => i.Token == token && i.RevokedAt == null)
            .FirstOrDefaultAsync(ct);
        if (row == null)
        {
            return null;
        }

        // Neutral link (no org) — nothing to attach.
        if (row.OrganizationId is { } neutralOrgId)
        {
            // A membership row in any status counts as existing, so a user already in the
            // organization keeps their role and status, yet the claim still counts as a
            // redemption.
            var existingMembership = await _db.OrganizationMemberships
                .FirstOrDefaultAsync(m => m.UserId == userId && m.OrganizationId == neutralOrgId, ct);
            if (existingMembership == null)
            {
                _db.OrganizationMemberships.Add(new OrganizationMembership
                {
                    UserId = userId,
                    OrganizationId = neutralOrgId,
                    RoleInOrg = row.DefaultRole ?? OrgRole.Member,
                    JoinedAt = DateTimeOffset.UtcNow,
                    Status = MembershipStatus.Active,
                    CreatedAt = DateTimeOffset.UtcNow,
                    CreatedBy = userId,
                });
            }
        }

        // Neutral links and repeat claims by the same user also increment, so this counts
        // redemptions, not distinct users.
        row.RedemptionCount += 1;
        row.UpdatedAt = DateTimeOffset.UtcNow;
        row.UpdatedBy = userId;
        await _db.SaveChangesAsync(ct);
        return row;
    }

    private IQueryable<InviteLink> ActiveQuery() => _db.InviteLinks.Where(i => i.RevokedAt == null);

    /// <summary>
    /// Combines the caller's scope predicate with the unrevoked filter and stamps every match with
    /// one shared timestamp. It skips SaveChanges when nothing matched.
    /// </summary>
    private async Task RevokeActiveAsync(System.Linq.Expressions.Expression<Func<InviteLink, bool>> predicate, Guid actorUserId, CancellationToken ct)
    {
        var actives = await _db.InviteLinks
            .Where(predicate)
            .Where(i => i.RevokedAt == null)
            .ToListAsync(ct);
        if (actives.Count == 0)
        {
            return;
        }
        var now = DateTimeOffset.UtcNow;
        foreach (var row in actives)
        {
            row.RevokedAt = now;
            row.RevokedBy = actorUserId;
            row.UpdatedAt = now;
            row.UpdatedBy = actorUserId;
        }
        await _db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// 24 random bytes encode to exactly 32 Base64 characters with no '=' padding. Swapping '+' and
    /// '/' for '-' and '_' keeps the token URL-safe.
    /// </summary>
    private static string GenerateToken()
    {
        Span<byte> bytes = stackalloc byte[24];
        System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
        return Convert.ToBase64String(bytes)
            .Replace('+', '-')
            .Replace('/', '_')
            .TrimEnd('=');
    }
}
