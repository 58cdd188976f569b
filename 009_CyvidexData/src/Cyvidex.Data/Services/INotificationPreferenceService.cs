/*
 * Declares per-user notification settings: read or create a user's preference, set its e-mail,
 * toast and push switches, and list addresses with e-mail off.
 */
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Services;

public interface INotificationPreferenceService
{
    Task<NotificationPreference> GetOrCreateAsync(Guid userId, CancellationToken ct = default);
    Task UpdateAsync(Guid userId, bool email, bool toast, bool push, CancellationToken ct = default);
    Task<IReadOnlySet<string>> GetEmailDisabledAddressesAsync(CancellationToken ct = default);
}
