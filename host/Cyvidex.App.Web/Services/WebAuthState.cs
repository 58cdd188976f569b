// Stand-in for the sign-in service (Auth0), which can't be had here: the circuit starts signed out, signing in
// succeeds at once, signing out ends it. It hands out no access token (the API stand-in needs none).
using Cyvidex.App.Shared.Auth;

namespace Cyvidex.App.Web.Services;

public sealed class WebAuthState : IAuthState
{
    public bool IsLoggedIn { get; private set; }
    public string? UserId => null;
    public string? DisplayName => null;

    public event Action? OnAuthChanged;

    public Task LoginAsync(string? connection = null, string? screenHint = null) => SetAsync(true);
    public Task LogoutAsync() => SetAsync(false);
    public Task<string?> GetAccessTokenAsync(CancellationToken ct = default) => Task.FromResult<string?>(null);

    private Task SetAsync(bool signedIn)
    {
        IsLoggedIn = signedIn;
        OnAuthChanged?.Invoke();
        return Task.CompletedTask;
    }
}
