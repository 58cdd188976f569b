namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Persisted via <see cref="IStorageBackend"/>. A missing key means "not set"; the
/// <c>"none"</c> sentinel means the user explicitly chose to operate as a standalone
/// individual with no gym context.
/// </summary>
public sealed class ActiveGymState(IStorageBackend storage) : IActiveGymState
{
    private readonly IStorageBackend _storage = storage;
    private const string StorageKey = "cyvidex.activeGym";
    private const string NoOrgSentinel = "none";

    public Guid? ActiveGymId { get; private set; }

    public event Action? Changed;

    public async Task SetAsync(Guid? gymId, CancellationToken ct = default)
    {
        // Only a repeated non-null id short-circuits. Passing null always rewrites the "none"
        // sentinel and raises Changed, even when already null.
        if (gymId.HasValue && ActiveGymId is { } existing && existing == gymId.Value)
            return;

        ActiveGymId = gymId;
        await _storage.SetAsync(StorageKey, gymId?.ToString() ?? NoOrgSentinel, ct).ConfigureAwait(false);
        Changed?.Invoke();
    }

    public async Task InitializeAsync(IReadOnlyList<Guid> availableGymIds, CancellationToken ct = default)
    {
        var raw = await _storage.GetAsync(StorageKey, ct).ConfigureAwait(false);

        // Explicit opt-out: ActiveGymId stays null and the first-gym fallback below is skipped.
        if (raw == NoOrgSentinel)
            return;

        // A persisted id counts only while it is still in availableGymIds. With an empty list,
        // nothing is set or written.
        if (raw is not null && Guid.TryParse(raw, out var persisted) && availableGymIds.Contains(persisted))
        {
            await SetAsync(persisted, ct).ConfigureAwait(false);
            return;
        }

        // First run or persisted value no longer valid: fall back to the first available gym.
        if (availableGymIds.Count > 0)
            await SetAsync(availableGymIds[0], ct).ConfigureAwait(false);
    }
}
