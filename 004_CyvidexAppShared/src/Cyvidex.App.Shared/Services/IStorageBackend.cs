namespace Cyvidex.App.Shared.Services;

/// <summary>
/// The storage primitive: an async key-value round trip against the
/// platform's own backend.
/// </summary>
public interface IStorageBackend
{
    /// <summary>
    /// Reads whatever <see cref="SetAsync"/> last stored under
    /// <paramref name="key"/>, or null if nothing has been stored there yet.
    /// </summary>
    Task<string?> GetAsync(string key, CancellationToken ct = default);

    /// <summary>
    /// Stores <paramref name="value"/> under <paramref name="key"/>,
    /// overwriting any prior value.
    /// </summary>
    Task SetAsync(string key, string? value, CancellationToken ct = default);
}
