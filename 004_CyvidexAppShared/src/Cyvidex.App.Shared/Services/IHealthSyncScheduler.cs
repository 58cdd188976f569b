namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Owns when health sync runs.
/// </summary>
public interface IHealthSyncScheduler
{
    /// <summary>
    /// Syncs immediately. <paramref name="fullWindow"/> widens the backfill
    /// beyond just today.
    /// </summary>
    Task SyncNowAsync(bool fullWindow, CancellationToken ct = default);

    /// <summary>The app came to the foreground.</summary>
    void StartForeground();

    /// <summary>The app went to the background.</summary>
    void StopForeground();
}
