using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Auth;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// All callers share one /me task until it faults, is cancelled, invalidated or refreshed, or
/// completes null while signed in.
/// </summary>
public sealed class MeProvider : IMeProvider, IDisposable
{
    private readonly ICyvidexApiClient _api;
    private readonly IAuthState _authState;
    private readonly ILogger<MeProvider> _logger;
    private Task<MeDto?>? _cached;
    /// <summary>
    /// Holds only the task RefreshAsync started, so concurrent refreshes join it.
    /// </summary>
    private Task<MeDto?>? _refreshInFlight;
    private readonly object _gate = new();

    public MeProvider(ICyvidexApiClient api, IAuthState authState, ILogger<MeProvider> logger)
    {
        _api = api;
        _authState = authState;
        _logger = logger;

        // Auth-state changes invalidate this provider's cached /me entry, so
        // sign-out / sign-in see the post-change user on the next GetMeAsync call.
        _authState.OnAuthChanged += OnAuthChanged;
    }

    public Task<MeDto?> GetMeAsync(CancellationToken ct = default)
    {
        lock (_gate)
        {
            // A faulted / cancelled single-flight entry must NEVER be re-handed-out
            // (it poisons every subsequent caller with the same stale exception for the
            // provider's lifetime). Drop it and start a fresh fetch instead.
            //
            // A completed null answer is also re-fetched while the user is logged in:
            // the first fetch can run before the access token is attached. Logged out,
            // the null answer is the correct terminal state and stays cached.
            if (_cached == null || _cached.IsFaulted || _cached.IsCanceled || IsSignedInButNull(_cached))
                _cached = StartFetchLocked();
            return _cached;
        }
    }

    // Deliberately a true "fetched null" — a faulted/cancelled entry is covered by
    // the IsFaulted/IsCanceled arms of GetMeAsync and must not double-refetch here.
    private bool IsSignedInButNull(Task<MeDto?> cached) =>
        cached.IsCompletedSuccessfully && cached.Result is null && _authState.IsLoggedIn;

    // Concurrent RefreshAsync callers await the same refresh task instead of
    // starting their own fetch.
    public Task<MeDto?> RefreshAsync(CancellationToken ct = default)
    {
        Task<MeDto?> refreshTask;
        // A refresh replaces _cached even while a GetMeAsync fetch is running; callers already
        // holding that older task keep it.
        lock (_gate)
        {
            // If a refresh is already in flight, return it — don't fire a parallel one.
            if (_refreshInFlight is { IsCompleted: false })
            {
                refreshTask = _refreshInFlight;
            }
            else
            {
                // Replace the cache atomically under the same gate so subsequent
                // GetMeAsync calls see the new task, not the just-abandoned one.
                _cached = StartFetchLocked();
                _refreshInFlight = _cached;
                refreshTask = _cached;
            }
        }
        return refreshTask;
    }

    public void Invalidate()
    {
        lock (_gate)
        {
            // Tasks already handed out still complete. Clearing _refreshInFlight stops the next
            // refresh from joining a fetch begun before the auth change.
            _cached = null;
            _refreshInFlight = null;
        }
    }

    // Starts the /me fetch. Failures are logged by a synchronous continuation; a
    // faulted entry is replaced by a fresh fetch on the next GetMeAsync call.
    private Task<MeDto?> StartFetchLocked()
    {
        // No token is passed, so one caller's cancellation cannot cancel the task other callers
        // share.
        var fetch = _api.GetMeAsync();
        // Runs only when the fetch faults; the continuation task is discarded, so logging never
        // changes what callers observe.
        fetch.ContinueWith(
            t => LogFetchFault(t.Exception?.InnerException),
            CancellationToken.None,
            TaskContinuationOptions.NotOnRanToCompletion
                | TaskContinuationOptions.NotOnCanceled
                | TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default);
        return fetch;
    }

    // A consumer disposing mid-flight surfaces the /me fetch as an
    // ObjectDisposedException. That is orderly teardown, not a fetch failure.
    internal static bool IsScopeTeardown(Exception? ex) => ex is ObjectDisposedException;

    private void LogFetchFault(Exception? ex)
    {
        // Uses "fault" when the aggregate carries no inner exception.
        var exType = ex?.GetType().Name ?? "fault";
        if (IsScopeTeardown(ex))
        {
            _logger.LogDebug(
                "AuthFlow.Shared.MeProvider: /me fetch cut off by scope teardown exceptionType={ExceptionType}",
                exType);
            return;
        }
        _logger.LogWarning(
            "AuthFlow.Shared.MeProvider: /me fetch failed status={Status} exceptionType={ExceptionType}",
            exType,
            exType);
    }

    private void OnAuthChanged() => Invalidate();

    /// <summary>
    /// The provider must be disposed; otherwise every auth change keeps calling Invalidate on it.
    /// </summary>
    public void Dispose()
    {
        // Unsubscribe to prevent the AuthState (typically a Singleton) from holding
        // a strong reference to this provider (typically scoped) past scope dispose.
        _authState.OnAuthChanged -= OnAuthChanged;
    }
}
