/*
 * Turns the IAuthState fields into a Blazor ClaimsPrincipal. Through the handler attached in the
 * constructor, it tells Blazor to read the state again each time OnAuthChanged fires, until
 * Dispose detaches the handler.
 */
using System.Security.Claims;
using Cyvidex.App.Shared.Auth;
using Microsoft.AspNetCore.Components.Authorization;

namespace Cyvidex.App.Services;

/// <summary>The Blazor authentication state read from <see cref="IAuthState"/>, re-announced when it changes.</summary>
public sealed class MauiAuthenticationStateProvider : AuthenticationStateProvider, IDisposable
{
    /// <summary>
    /// An identity built without an authentication type reports IsAuthenticated as false, so this
    /// one shared instance serves every signed-out call.
    /// </summary>
    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new ClaimsIdentity()));

    private readonly IAuthState _auth;

    public MauiAuthenticationStateProvider(IAuthState auth)
    {
        _auth = auth;
        _auth.OnAuthChanged += OnAuthChanged;
    }

    public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        if (!_auth.IsLoggedIn)
        {
            return Task.FromResult(Anonymous);
        }

        var claims = new List<Claim>();
        if (_auth.UserId is { } userId)
        {
            claims.Add(new Claim(ClaimTypes.NameIdentifier, userId));
        }
        if (_auth.DisplayName is { } name)
        {
            claims.Add(new Claim(ClaimTypes.Name, name));
        }
        // Passing an authentication type marks the identity as authenticated even when neither
        // claim was added, such as a restored session with no stored id or name.
        var identity = new ClaimsIdentity(claims, authenticationType: "Auth0");
        return Task.FromResult(new AuthenticationState(new ClaimsPrincipal(identity)));
    }

    private void OnAuthChanged() => NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());

    public void Dispose() => _auth.OnAuthChanged -= OnAuthChanged;
}
