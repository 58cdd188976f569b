namespace Cyvidex.App.Shared.Auth;

/// <summary>
/// Fallback <see cref="IAuthState"/> used when Auth0 is NOT configured
/// (no `Auth0:Domain` / `Auth0:MauiClientId` in the effective appsettings).
/// Keeps the app constructible in an unprovisioned state: it always reports
/// a signed-out user, logout and bearer-token requests do nothing, and a
/// login attempt throws an exception explaining how to provision Auth0.
/// </summary>
public sealed class NoOpAuthState : IAuthState
{
    public bool IsLoggedIn => false;
    public string? UserId => null;
    public string? DisplayName => null;

    /// <summary>
    /// Empty accessors discard subscribers, so no handler is stored or ever raised. That matches a
    /// state that never changes.
    /// </summary>
    public event Action? OnAuthChanged { add { } remove { } }

    /// <summary>
    /// The method is not async, so this throws at the call rather than returning a faulted Task.
    /// </summary>
    public Task LoginAsync(string? connection = null, string? screenHint = null)
        => throw new InvalidOperationException(
            "Auth0 is not configured on this MAUI build — Auth0:Domain + " +
            "Auth0:MauiClientId must be present in the bundled appsettings.json " +
            "(or the gitignored appsettings.Local.json override). Run " +
            "tools/auth0/Configure-Auth0Tenant.ps1 to provision.");

    public Task LogoutAsync() => Task.CompletedTask;

    public Task<string?> GetAccessTokenAsync(CancellationToken ct = default)
        => Task.FromResult<string?>(null);
}
