/*
 * Keeps one notification preference row per user and creates it on first read. UpdateAsync goes
 * through GetOrCreateAsync, so it works on a tracked row. GetEmailDisabledAddressesAsync gives the
 * normalized addresses of users whose row has email turned off.
 */
using Microsoft.EntityFrameworkCore;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Services;

public sealed class NotificationPreferenceService : INotificationPreferenceService
{
    private readonly CyvidexDbContext _db;
    public NotificationPreferenceService(CyvidexDbContext db) { _db = db; }

    public async Task<NotificationPreference> GetOrCreateAsync(Guid userId, CancellationToken ct = default)
    {
        // SingleOrDefaultAsync throws if a user somehow has two preference rows.
        var existing = await _db.NotificationPreferences.SingleOrDefaultAsync(p => p.UserId == userId, ct);
        if (existing != null) return existing;

        // Only UserId is set, so every channel flag takes whatever initial value the entity gives
        // it.
        var created = new NotificationPreference
        {
            UserId = userId,
        };
        _db.NotificationPreferences.Add(created);
        await _db.SaveChangesAsync(ct);
        return created;
    }

    public async Task UpdateAsync(Guid userId, bool email, bool toast, bool push, CancellationToken ct = default)
    {
        // For a user with no row yet this saves twice: once on create, then again with the flags.
        var prefs = await GetOrCreateAsync(userId, ct);
        prefs.Email = email;
        prefs.Toast = toast;
        prefs.Push = push;
        // Every update forces SMS and WhatsApp off, whatever they held before.
        prefs.Sms = false;
        prefs.WhatsApp = false;
        await _db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Addresses (lowercased, trimmed) of users who have opted out of email via
    /// NotificationPreferences.Email == false.
    /// </summary>
    public async Task<IReadOnlySet<string>> GetEmailDisabledAddressesAsync(CancellationToken ct = default)
    {
        // An inner join, so users with no preference row never appear and are not treated as opted
        // out.
        var emails = await _db.Users
            .Join(_db.NotificationPreferences,
                  u => u.Id,
                  np => np.UserId,
                  (u, np) => new { u, np })
            .Where(x => !x.np.Email)
            .Select(x => x.u.Email)
            .ToListAsync(ct);

        return emails.Where(e => !string.IsNullOrWhiteSpace(e))
                     .Select(e => e.Trim().ToLowerInvariant())
                     .ToHashSet();
    }
}
