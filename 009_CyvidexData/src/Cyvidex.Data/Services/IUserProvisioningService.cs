/*
 * Declares user provisioning from sign-in claims (subject, e-mail, name, role claims, optional
 * locale), a back-fill of a placeholder user's e-mail and name, and a check that a user id exists.
 */
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Services;

public interface IUserProvisioningService
{
    Task<User> ProvisionFromClaimsAsync(
        string authSubject,
        string email,
        string displayName,
        IReadOnlyCollection<string> roleClaimValues,
        string? locale,
        CancellationToken ct);

    Task BackfillPlaceholderIdentityAsync(Guid userId, string email, string displayName, CancellationToken ct);

    Task<bool> ExistsAsync(Guid userId, CancellationToken ct);
}
