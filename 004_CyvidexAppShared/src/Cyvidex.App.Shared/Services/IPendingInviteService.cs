namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Persists a single invitation token across the sign-in round trip, so a
/// visitor who opens a <c>/join/{token}</c> or <c>/claim/{token}</c> link
/// before signing in can be resumed once they've authenticated.
/// </summary>
public interface IPendingInviteService
{
    /// <summary>Null when no pending token is currently stored.</summary>
    Task<string?> GetAsync(CancellationToken ct = default);

    /// <summary>Stores <paramref name="token"/>, replacing any prior one.</summary>
    Task SetAsync(string token, CancellationToken ct = default);

    /// <summary>Clears the pending token.</summary>
    Task ClearAsync(CancellationToken ct = default);
}
