using Microsoft.Extensions.Logging;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Drives <see cref="IHealthSyncService"/> with a delta-sync high-water mark and a foreground timer.
/// </summary>
/// <remarks>
/// The high-water mark lives in the storage backend and a timer drives the sync while a session is in the
/// foreground. The backend uses idempotent upserts, so a refused or failed sync is harmless and simply
/// resolves on a later run. The mark is advanced only after a run completes normally, and deltas re-read a
/// small overlap window so the mark can safely lag a run that began near another.
/// <para>Concurrency: a non-reentrant gate guarantees at most one sync runs at a time, so overlapping triggers
/// (foreground tick + login + deep/background refresh) cannot double fire.</para>
/// </remarks>
public sealed class HealthSyncScheduler(
    IHealthSyncService sync,
    IStorageBackend storage,
    ILogger<HealthSyncScheduler> log) : IHealthSyncScheduler, IDisposable
{
    private readonly IHealthSyncService _sync = sync;
    private readonly IStorageBackend _storage = storage;
    private readonly ILogger<HealthSyncScheduler> _log = log;

    private const string HighWaterKey = "cyvidex.health.lastSync";

    /// <summary>
    /// Cadence for <see cref="StartForeground"/>.
    /// </summary>
    public static readonly TimeSpan ForegroundInterval = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Re-read window behind the high-water mark, so data that lands late after the previous run is still
    /// captured next run (the backend upserts idempotently).
    /// </summary>
    private static readonly TimeSpan Overlap = TimeSpan.FromHours(2);

    /// <summary>
    /// Persistent-failure re-warn cadence: the first failure of a streak warns once, then one warning per this
    /// many consecutive failures (12 at the 5-minute cadence is about once an hour) instead of a warning every
    /// tick. Successes reset the streak, so recovery and the next streak are always visible.
    /// </summary>
    public const int RewarnEveryNthFailure = 12;

    private int _consecutiveFailures;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly object _lifecycleLock = new();
    private CancellationTokenSource? _foregroundCts;
    private Task? _foregroundLoop;

    public async Task SyncNowAsync(bool fullWindow, CancellationToken ct = default)
    {
        // A zero timeout tries the gate without waiting, so an overlapping trigger is dropped, not
        // queued. If ct is already cancelled, this throws before the gate is held, so nothing
        // needs releasing.
        if (!await _gate.WaitAsync(millisecondsTimeout: 0, ct).ConfigureAwait(false))
        {
            // A sync (e.g. the blocking login one) is already in flight; skip, that run already covers this.
            _log.LogDebug("HealthSync.Schedule: a sync is already running; skipping this trigger.");
            return;
        }

        try
        {
            // Captured before the sync, so data arriving mid-run falls after the next mark;
            // stamping the end time instead could skip it.
            var runStart = DateTimeOffset.UtcNow;
            // A full-window run passes null, the same as having no stored mark.
            var since = fullWindow ? null : await ReadHighWaterAsync(ct).ConfigureAwait(false);
            await _sync.SyncNowAsync(since, ct).ConfigureAwait(false);

            // Reached only when the sync returned normally; any exception leaves the stored mark
            // as it was.
            await WriteHighWaterAsync(runStart, ct).ConfigureAwait(false);

            if (_consecutiveFailures > 0)
            {
                _log.LogInformation(
                    "HealthSync.Schedule: sync recovered after {Failures} consecutive failed attempt(s).",
                    _consecutiveFailures);
                _consecutiveFailures = 0;
            }
        }
        // Cancellation is not a failure; the finally below still releases the gate, since leaking it would
        // silently disable every later sync.
        catch (OperationCanceledException)
        {
            return;
        }
        catch (Exception ex)
        {
            // Note an unexpected failure (e.g. a storage read or write falling over) and leave the high-water
            // unchanged so the next run re-reads the same window, rather than letting fire-and-forget callers drop it.
            // Loud first occurrence, then once per streak of RewarnEveryNthFailure (see the constant's doc).
            _consecutiveFailures++;
            // Example: failures 1, 12 and 24 log a Warning, while 2–11 and 13–23 log at Debug.
            var level = _consecutiveFailures == 1 || _consecutiveFailures % RewarnEveryNthFailure == 0
                ? LogLevel.Warning
                : LogLevel.Debug;
            _log.Log(
                level,
                ex,
                "HealthSync.Schedule: sync failed (fullWindow={Full}, consecutiveFailures={Failures}); high-water mark unchanged.",
                fullWindow,
                _consecutiveFailures);
        }
        finally
        {
            _gate.Release();
        }
    }

    public void StartForeground()
    {
        lock (_lifecycleLock)
        {
            // Idempotent: an OnInitializedAsync on a stateful page can arrive more than once across renders.
            if (_foregroundLoop is not null && !_foregroundLoop.IsCompleted)
            {
                return;
            }

            // Reached when there is no loop or the previous one has finished; each loop gets its
            // own token source.
            _foregroundCts = new CancellationTokenSource();
            _foregroundLoop = RunForegroundLoopAsync(_foregroundCts.Token);
        }
    }

    public void StopForeground()
    {
        lock (_lifecycleLock)
        {
            if (_foregroundCts is null)
            {
                return;
            }

            try
            {
                // The loop is not awaited, so a sync already in flight sees the cancellation
                // through its own token and may still finish after this returns.
                _foregroundCts.Cancel();
            }
            catch
            {
                // Already disposed; the loop is gone either way.
            }

            _foregroundCts.Dispose();
            _foregroundCts = null;
            // Clearing both lets the next StartForeground begin a fresh loop.
            _foregroundLoop = null;
        }
    }

    private async Task RunForegroundLoopAsync(CancellationToken ct)
    {
        // Immediate first tick (optimistic delta): pick up anything already buffered in the data store when the user
        // comes to the foreground, instead of waiting a full interval.
        await SyncNowAsync(fullWindow: false, ct).ConfigureAwait(false);

        try
        {
            using var timer = new PeriodicTimer(ForegroundInterval);
            // Cancellation surfaces as OperationCanceledException, caught below. If a sync
            // outlasts the interval, the missed ticks collapse into one rather than piling up.
            while (await timer.WaitForNextTickAsync(ct).ConfigureAwait(false))
            {
                await SyncNowAsync(fullWindow: false, ct).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            // StopForeground.
        }
    }

    private async Task<DateTimeOffset?> ReadHighWaterAsync(CancellationToken ct)
    {
        var raw = await _storage.GetAsync(HighWaterKey, ct).ConfigureAwait(false);
        // A missing or unparsable mark yields null, so the sync runs over the full window.
        if (raw is not null &&
            DateTimeOffset.TryParse(raw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var mark))
        {
            // Example: a stored mark of 10:00 UTC re-reads from 08:00 UTC.
            return mark - Overlap;
        }

        return null;
    }

    private Task WriteHighWaterAsync(DateTimeOffset mark, CancellationToken ct) =>
        _storage.SetAsync(HighWaterKey, mark.ToString("o", System.Globalization.CultureInfo.InvariantCulture), ct);

    /// <summary>
    /// Only stops the foreground loop. A repeat call does nothing, because StopForeground returns
    /// early once the token source is gone.
    /// </summary>
    public void Dispose() => StopForeground();
}
