using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Browser-side <see cref="IExperienceModeState"/>. Persists the selected mode through
/// <see cref="IStorageBackend"/> under <c>cyvidex.experienceMode</c> so the next launch picks it
/// up automatically. Reads happen once per session via <see cref="InitializeAsync"/>; the in-memory
/// field is the source of truth for subsequent reads.
/// </summary>
public sealed class ExperienceModeState(IStorageBackend storage) : IExperienceModeState
{
    private readonly IStorageBackend _storage = storage;
    private const string StorageKey = "cyvidex.experienceMode";

    private bool _hydrated;

    /// <summary>
    /// Holds the enum's default until InitializeAsync or SetAsync assigns a mode.
    /// </summary>
    public OrganizationKind CurrentMode { get; private set; }

    public event Action? Changed;

    public async Task SetAsync(OrganizationKind kind, CancellationToken ct = default)
    {
        if (CurrentMode == kind)
        {
            // No state transition; still mark hydrated so a stray InitializeAsync can't re-override.
            _hydrated = true;
            return;
        }

        CurrentMode = kind;
        _hydrated = true;
        // Stored as the enum name and parsed case-sensitively on load, so renaming a member makes
        // old stored values be ignored.
        await _storage.SetAsync(StorageKey, kind.ToString(), ct).ConfigureAwait(false);
        Changed?.Invoke();
    }

    public async Task InitializeAsync(CancellationToken ct = default)
    {
        if (_hydrated)
            return;

        // Set before the storage read, so concurrent or repeated calls read storage at most once.
        _hydrated = true;

        var raw = await _storage.GetAsync(StorageKey, ct).ConfigureAwait(false);
        if (raw is null)
            return;

        // An unparsable value keeps the current mode, and Changed fires only on a real transition.
        if (Enum.TryParse<OrganizationKind>(raw, ignoreCase: false, out var kind)
            && kind != CurrentMode)
        {
            CurrentMode = kind;
            Changed?.Invoke();
        }
    }
}
