using Cyvidex.Shared.Dtos.Privacy;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Browser-side <see cref="IAccountDeletionState"/> holding at most one pending request. Lazily fetches the
/// pending request from the backend on <see cref="InitializeAsync"/> so a returning client sees the banner
/// without having to navigate to the request-deletion page first.
/// </summary>
public sealed class AccountDeletionState(ICyvidexApiClient api) : IAccountDeletionState
{
    private readonly ICyvidexApiClient _api = api;
    private bool _initialized;

    public AccountDeletionRequestDto? Pending { get; private set; }

    public event Action? Changed;

    public async Task InitializeAsync(CancellationToken ct = default)
    {
        if (_initialized)
            return;

        // Set before the fetch, so a second call returns at once and a failed fetch is never
        // retried by this instance.
        _initialized = true;
        try
        {
            var pending = await _api.GetMyDeletionAsync(ct).ConfigureAwait(false);
            SetPending(pending);
        }
        catch
        {
            // Best-effort.
        }
    }

    public void SetPending(AccountDeletionRequestDto? dto)
    {
        // Skips raising Changed when the value is unchanged under ==, so subscribers are not
        // notified for a no-op.
        if (Pending == dto)
            return;

        Pending = dto;
        Changed?.Invoke();
    }

    public void Clear() => SetPending(null);
}
