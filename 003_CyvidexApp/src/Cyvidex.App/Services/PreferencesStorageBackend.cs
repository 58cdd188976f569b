using Cyvidex.App.Shared.Services;
using Microsoft.Maui.Storage;

namespace Cyvidex.App.Services;

/// <summary>The app's key-value store over MAUI <see cref="Preferences"/>; storing null removes the key.</summary>
public sealed class PreferencesStorageBackend : IStorageBackend
{
    public Task<string?> GetAsync(string key, CancellationToken ct = default)
        => Task.FromResult(Preferences.Default.Get<string?>(key, null));

    public Task SetAsync(string key, string? value, CancellationToken ct = default)
    {
        if (value is null)
        {
            Preferences.Default.Remove(key);
        }
        else
        {
            Preferences.Default.Set(key, value);
        }
        return Task.CompletedTask;
    }
}
