using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Data.Services;

/// <inheritdoc />
public sealed partial class UserProvisioningService : IUserProvisioningService
{
    private readonly CyvidexDbContext _db;
    private readonly ILogger<UserProvisioningService> _logger;

    public UserProvisioningService(CyvidexDbContext db, ILogger<UserProvisioningService> logger)
    {
        _db = db;
        _logger = logger;
    }

    /// <summary>
    /// The placeholder-identity email suffix, stored as
    /// <c>Email</c> = <c>{auth0-sub-suffix}@cyvidex.signup</c> when an
    /// upstream Auth0 email claim was missing at sign-up time.
    /// </summary>
    public const string PlaceholderEmailSuffix = "@cyvidex.signup";

    /// <summary>
    /// The subject prefix of fixture-token identities.
    /// </summary>
    public const string FixtureAuthSubjectPrefix = "fixture:";

    public async Task<User> ProvisionFromClaimsAsync(
        string authSubject,
        string email,
        string displayName,
        IReadOnlyCollection<string> roleClaimValues,
        string? locale,
        CancellationToken ct)
    {
        // Three attempts in total; a third conflict escapes because the exception filter then
        // fails.
        const int maxAttempts = 3;

        // A concurrent request may provision the same identity; on a concurrency
        // conflict the change tracker is cleared and provisioning runs again.
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                return await ProvisionFromClaimsCoreAsync(
                    authSubject, email, displayName, roleClaimValues, locale, ct).ConfigureAwait(false);
            }
            catch (DbUpdateConcurrencyException) when (attempt < maxAttempts)
            {
                _logger.LogInformation(
                    "Auth0Identity.Provision: concurrency conflict (attempt {Attempt}/{MaxAttempts}); a concurrent request provisioned the same identity, retrying. subPrefix={SubPrefix}",
                    attempt, maxAttempts, SubPrefix(authSubject));
                // Drops entities tracked by the failed attempt so the retry reloads current state
                // instead of saving stale entries again.
                _db.ChangeTracker.Clear();
            }
        }
    }

    public async Task BackfillPlaceholderIdentityAsync(
        Guid userId,
        string email,
        string displayName,
        CancellationToken ct)
    {
        // Tracked fetch: the in-place mutations below must be tracked so
        // `SaveChangesAsync` commits them.
        var user = await _db.Users
            .IgnoreQueryFilters()
            .FirstOrDefaultAsync(u => u.Id == userId, ct)
            .ConfigureAwait(false);
        if (user is null)
        {
            return;
        }

        // Saved on its own so the flag persists even when the upgrade below returns early without
        // saving.
        if (E2eTestContent.IsE2eCaller(email) && !user.IsE2eTestData)
        {
            user.IsE2eTestData = true;
            await _db.SaveChangesAsync(ct).ConfigureAwait(false);
        }

        await UpgradePlaceholderIdentityInternalAsync(user, email, displayName, ct);
    }

    public async Task<bool> ExistsAsync(Guid userId, CancellationToken ct)
    {
        return await _db.Users.AsNoTracking().IgnoreQueryFilters().AnyAsync(u => u.Id == userId, ct);
    }

    private async Task UpgradePlaceholderIdentityInternalAsync(
        User user,
        string email,
        string displayName,
        CancellationToken ct)
    {
        // A blank or placeholder incoming email would not improve the stored one, so nothing
        // changes.
        if (string.IsNullOrWhiteSpace(email) || email.EndsWith(PlaceholderEmailSuffix, StringComparison.Ordinal))
        {
            return;
        }

        // Only a stored placeholder is overwritten; a real email already on the user is never
        // replaced.
        if (string.IsNullOrEmpty(user.Email) || !user.Email.EndsWith(PlaceholderEmailSuffix, StringComparison.Ordinal))
        {
            return;
        }

        var placeholderEmail = user.Email;
        user.Email = email;

        // The display name is only replaced when it still mirrors the placeholder email.
        var displayNameUpgraded = false;
        // A display name that differs from the placeholder email, even only by case, is kept.
        if (string.Equals(user.DisplayName, placeholderEmail, StringComparison.Ordinal))
        {
            // Falls back to the new email when no usable display name is supplied.
            user.DisplayName = string.IsNullOrWhiteSpace(displayName) ? email : displayName;
            displayNameUpgraded = true;
        }

        await _db.SaveChangesAsync(ct).ConfigureAwait(false);
        // emailUpgraded is always true here, since reaching this point means both guards passed
        // and the email was replaced.
        _logger.LogInformation(
            "Auth0Identity.UpgradePlaceholderIdentity: backfilled placeholder email userId={UserId} emailUpgraded={EmailUpgraded} displayNameUpgraded={DisplayNameUpgraded}",
            user.Id, true, displayNameUpgraded);
    }

    private UserRole DeriveRoles(IReadOnlyCollection<string> claimValues)
    {
        // Member is always set, so empty or wholly unparseable claims still yield Member; parsed
        // roles are OR-ed on top.
        var roles = UserRole.Member;
        var parsed = 0;
        List<string>? unparseable = null;

        foreach (var value in claimValues)
        {
            // Case-insensitive; Enum.TryParse also accepts numeric strings and comma-separated
            // names.
            if (Enum.TryParse<UserRole>(value, true, out var role))
            {
                roles |= role;
                parsed++;
            }
            else
            {
                unparseable ??= new List<string>();
                unparseable.Add(value);
            }
        }

        if (unparseable is not null)
        {
            // Written only when at least one value failed to parse, and lists those values.
            _logger.LogWarning(
                "Auth0Identity.DeriveRoles: attempted={Attempted} parsed={Parsed} unparseable={Unparseable} unparseableRoles={UnparseableRoles}",
                claimValues.Count, parsed, unparseable.Count, unparseable);
        }

        return roles;
    }

    /// <summary>
    /// 2601 and 2627 are SQL Server's duplicate-key errors for a unique index and a unique
    /// constraint.
    /// </summary>
    private static bool IsUniqueIndexViolation(DbUpdateException ex) =>
        ex.InnerException is SqlException { Number: 2601 or 2627 };

    // ---- Diagnostic-log helpers ---------------------------------------------
    //
    // They log only derived safe tokens — never the raw subject, the raw email,
    // or any token material.

    /// <summary>Captures the issuer prefix of an Auth0 subject (the part before the
    /// first <c>|</c>) so logs can tell identity providers apart
    /// <b>without ever logging the subject itself</b>. Empty subject safe.</summary>
    private static string SubPrefix(string? authSubject)
    {
        if (string.IsNullOrEmpty(authSubject))
        {
            return "(none)";
        }

        // Use only the part before the FIRST '|' as the issuer prefix.
        return authSubject.Split('|')[0];
    }

    /// <summary>A short, deterministic, non-reversible correlation token: the
    /// first 8 hex characters of the SHA-256 of the input.</summary>
    private static string ShortHash(string value) =>
        Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(
                System.Text.Encoding.UTF8.GetBytes(value)))[..8];
}
