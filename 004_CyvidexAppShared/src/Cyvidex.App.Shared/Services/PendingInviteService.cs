/*
 * Keeps a single pending invite token in the storage backend under one fixed key.
 */
namespace Cyvidex.App.Shared.Services;

public sealed class PendingInviteService : IPendingInviteService
{
    private readonly IStorageBackend _storage;
    private const string StorageKey = "cyvidex.pendingInvite";

    public PendingInviteService(IStorageBackend storage) => _storage = storage;

    public Task<string?> GetAsync(CancellationToken ct = default)
        => _storage.GetAsync(StorageKey, ct);

    public Task SetAsync(string token, CancellationToken ct = default)
        => _storage.SetAsync(StorageKey, token, ct);

    /// <summary>
    /// Clearing is done by writing null to the same key, not by a separate removal call.
    /// </summary>
    public Task ClearAsync(CancellationToken ct = default)
        => _storage.SetAsync(StorageKey, null, ct);
}
