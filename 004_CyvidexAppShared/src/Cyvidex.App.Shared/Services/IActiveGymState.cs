namespace Cyvidex.App.Shared.Services;

/// <summary>
/// App-wide registry of which gym the signed-in user is currently acting on.
/// </summary>
public interface IActiveGymState
{
    /// <summary>The active gym, or null until one is known.</summary>
    Guid? ActiveGymId { get; }

    /// <summary>Raised after every state change, including the initial load.</summary>
    event Action? Changed;

    /// <summary>
    /// Switches to <paramref name="gymId"/> and raises <see cref="Changed"/>.
    /// </summary>
    Task SetAsync(Guid? gymId, CancellationToken ct = default);

    /// <summary>
    /// Seeds state from the caller's available gyms.
    /// </summary>
    Task InitializeAsync(IReadOnlyList<Guid> availableGymIds, CancellationToken ct = default);
}
