/*
 * Fills the audit fields of each tracked IAuditable entity just before EF Core saves, for both
 * sync and async saves. Each override calls Stamp and then returns what the base returns. Stamp
 * reads the clock and the current user once, so all rows in one save share one timestamp. Added
 * rows get created and updated stamps, Modified rows get updated stamps only, and rows in any
 * other state are skipped.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Cyvidex.Data.Services;
using Cyvidex.Domain.Common;

namespace Cyvidex.Data.Interceptors;

/// <summary>Stamps <see cref="IAuditable"/> rows on save: created/updated at from the clock, and by the current user
/// when one is known (a value the code set itself is kept when there is none).</summary>
public sealed class AuditingInterceptor : SaveChangesInterceptor
{
    private readonly ICurrentUserService _currentUser;
    private readonly TimeProvider _clock;

    public AuditingInterceptor(ICurrentUserService currentUser, TimeProvider clock)
    {
        _currentUser = currentUser;
        _clock = clock;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
    {
        Stamp(eventData.Context);
        return base.SavingChanges(eventData, result);
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        Stamp(eventData.Context);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    private void Stamp(DbContext? context)
    {
        if (context is null)
        {
            return;
        }

        var now = _clock.GetUtcNow();
        var userId = _currentUser.CurrentUserId;
        foreach (var entry in context.ChangeTracker.Entries<IAuditable>())
        {
            if (entry.State == EntityState.Added)
            {
                entry.Entity.CreatedAt = now;
                // When no user is known, this keeps any CreatedBy value the code set before saving
                // instead of clearing it to null.
                entry.Entity.CreatedBy = userId ?? entry.Entity.CreatedBy;
            }
            else if (entry.State != EntityState.Modified)
            {
                // Added entries fall through to the update stamps below, so a new row ends up with
                // UpdatedAt equal to CreatedAt. Unchanged and Deleted entries are left untouched.
                continue;
            }

            entry.Entity.UpdatedAt = now;
            entry.Entity.UpdatedBy = userId ?? entry.Entity.UpdatedBy;
        }
    }
}
