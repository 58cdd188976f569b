namespace Cyvidex.App.Shared.Auth;

/// <summary>
/// The signed-in state of the current user.
/// </summary>
public interface IAuthState
{
    bool IsLoggedIn { get; }
    string? UserId { get; }
    string? DisplayName { get; }

    event Action? OnAuthChanged;

    Task LoginAsync(string? connection = null, string? screenHint = null);
    Task LogoutAsync();
    /// <summary>
    /// The token can be null, so callers must handle that case.
    /// </summary>
    Task<string?> GetAccessTokenAsync(CancellationToken ct = default);
}
