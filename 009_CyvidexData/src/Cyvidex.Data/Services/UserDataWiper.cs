/*
 * Finds pending account-deletion requests whose scheduled time has passed and wipes each user in
 * turn. For every mapped entity type with a UserId property, except the user, the request and
 * owned types, a generic bulk delete is built by reflection and run against the database. The user
 * row is then kept as a tombstone with its personal fields cleared, and the request is marked
 * completed. One clock reading serves as the cutoff and the deletion stamp for the whole run.
 */
using Microsoft.EntityFrameworkCore;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;
using Cyvidex.Domain.Requests;

namespace Cyvidex.Data.Services;

public sealed class UserDataWiper : IUserDataWiper
{
    private readonly TimeProvider clock;
    private readonly CyvidexDbContext db;
    private const string TombstoneEmailDomain = "@cyvidex.local";

    public UserDataWiper(TimeProvider clock, CyvidexDbContext db)
    {
        this.clock = clock;
        this.db = db;
    }

    public async Task<int> WipeDueAsync(CancellationToken ct = default)
    {
        var now = clock.GetUtcNow();
        var due = await db.AccountDeletionRequests
            .Where(r => r.Status == AccountDeletionStatus.Pending && r.ScheduledFor <= now)
            .ToListAsync(ct);

        foreach (var request in due)
        {
            // The bulk deletes run at once, while the tombstone edits and the status change wait
            // for the save below. If the run fails before that save, the request stays Pending and
            // is retried on the next run.
            await WipeUserAsync(request.UserId, now, ct);
            request.Status = AccountDeletionStatus.Completed;
            await db.SaveChangesAsync(ct);
        }

        return due.Count;
    }

    /// <summary>Deletes every row the user owns (each table with a <c>UserId</c>, but the deletion request that records
    /// the wipe) and leaves the account row as an anonymous, soft-deleted tombstone.</summary>
    private async Task WipeUserAsync(Guid userId, DateTimeOffset now, CancellationToken ct)
    {
        foreach (var entityType in db.Model.GetEntityTypes())
        {
            var clr = entityType.ClrType;
            if (clr == typeof(User) || clr == typeof(AccountDeletionRequest) || entityType.IsOwned()
                || entityType.FindProperty("UserId") is null)
            {
                continue;
            }

            // Set<T> needs a compile-time type, so the helper is closed over each CLR type at
            // runtime.
            await (Task<int>)DeleteOwnedMethod.MakeGenericMethod(clr).Invoke(null, [db, userId, ct])!;
        }

        // Ignoring query filters lets a user hidden by a filter still be tombstoned.
        var user = await db.Users.IgnoreQueryFilters().FirstOrDefaultAsync(u => u.Id == userId, ct);
        if (user is null)
        {
            return;
        }

        // The "N" format gives 32 hex digits, so each tombstone email differs by user.
        user.Email = $"{user.Id:N}{TombstoneEmailDomain}";
        user.DisplayName = "Deleted user";
        user.AuthSubject = null;
        user.Phone = user.AddressLine1 = user.AddressLine2 = user.City = user.PostalCode = user.Region = user.Country = null;
        user.DateOfBirth = null;
        user.DeletedAt = now;
    }

    private static readonly System.Reflection.MethodInfo DeleteOwnedMethod =
        typeof(UserDataWiper).GetMethod(nameof(DeleteOwnedAsync), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;

    private static Task<int> DeleteOwnedAsync<T>(CyvidexDbContext db, Guid userId, CancellationToken ct) where T : class
        => db.Set<T>().IgnoreQueryFilters().Where(e => EF.Property<Guid?>(e, "UserId") == userId).ExecuteDeleteAsync(ct);
}
