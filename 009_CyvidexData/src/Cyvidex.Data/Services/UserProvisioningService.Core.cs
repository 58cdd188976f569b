using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Services;

public sealed partial class UserProvisioningService
{
    /// <summary>
    /// One provisioning attempt: the user is found by auth subject, else (a placeholder identity made before the first
    /// sign-in: no subject, or a fixture subject) by e-mail, then created or updated from the claims. A unique-index
    /// violation means a concurrent request provisioned the same identity first; it surfaces as a concurrency
    /// conflict so the caller's retry loop runs again and finds that row.
    /// </summary>
    private async Task<User> ProvisionFromClaimsCoreAsync(
        string authSubject,
        string email,
        string displayName,
        IReadOnlyCollection<string> roleClaimValues,
        string? locale,
        CancellationToken ct)
    {
        var roles = DeriveRoles(roleClaimValues);
        var user = await _db.Users
            .IgnoreQueryFilters()
            .FirstOrDefaultAsync(u => u.AuthSubject == authSubject, ct)
            .ConfigureAwait(false);

        if (user is null && !string.IsNullOrWhiteSpace(email))
        {
            user = await _db.Users
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(u => u.Email == email
                    && (u.AuthSubject == null || u.AuthSubject.StartsWith(FixtureAuthSubjectPrefix)), ct)
                .ConfigureAwait(false);
        }

        var created = user is null;
        if (user is null)
        {
            user = new User();
            user.Email = string.IsNullOrWhiteSpace(email) ? $"{user.Id:N}{PlaceholderEmailSuffix}" : email;
            user.DisplayName = string.IsNullOrWhiteSpace(displayName) ? user.Email : displayName;
            _db.Users.Add(user);
        }
        else if (!user.Email.EndsWith(PlaceholderEmailSuffix, StringComparison.Ordinal))
        {
            // A placeholder's e-mail and name are upgraded below, by the same rule the back-fill uses.
            user.Email = string.IsNullOrWhiteSpace(email) ? user.Email : email;
            user.DisplayName = string.IsNullOrWhiteSpace(displayName) ? user.DisplayName : displayName;
        }

        user.AuthSubject = authSubject;
        user.Roles = roles;
        user.Locale = locale ?? user.Locale;
        user.IsE2eTestData |= E2eTestContent.IsE2eCaller(email);

        try
        {
            await _db.SaveChangesAsync(ct).ConfigureAwait(false);
        }
        catch (DbUpdateException ex) when (IsUniqueIndexViolation(ex))
        {
            throw new DbUpdateConcurrencyException(ex.Message, ex);
        }

        _logger.LogInformation(
            "Auth0Identity.Provision: {Outcome} userId={UserId} subPrefix={SubPrefix} emailHash={EmailHash}",
            created ? "created" : "updated", user.Id, SubPrefix(authSubject), ShortHash(email ?? string.Empty));

        await UpgradePlaceholderIdentityInternalAsync(user, email ?? string.Empty, displayName, ct).ConfigureAwait(false);
        return user;
    }
}
