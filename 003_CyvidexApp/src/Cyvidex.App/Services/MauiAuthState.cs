/*
 * Keeps the app's sign-in session for the Auth0 client and hands out access tokens. The
 * constructor starts reading a saved session from secure storage, and each public method waits for
 * that read before touching any state. LoginAsync and LogoutAsync change the session while holding
 * a one-slot semaphore. GetAccessTokenAsync takes the same semaphore to return the cached token or
 * renew it with the refresh token. OnAuthChanged is raised only after the semaphore is released:
 * after a completed login, a logout, a refused renewal or a restored session.
 */
using Auth0.OidcClient;
using Cyvidex.App.Shared.Auth;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;

namespace Cyvidex.App.Services;

/// <summary>
/// The signed-in user through Auth0's sign-in client. The refresh token and the user's id and name are kept in
/// <see cref="SecureStorage"/>, so a session outlives an app restart; the access token lives in memory and is
/// renewed with the refresh token shortly before it expires. A renewal the server refuses signs the user out.
/// </summary>
public sealed class MauiAuthState : IAuthState
{
    /// <summary>
    /// RestoreAsync, StoreAsync and ClearSession all use these keys, so renaming one leaves earlier
    /// runs' entries unread.
    /// </summary>
    private const string RefreshTokenKey = "cyvidex.auth.refreshToken";
    private const string UserIdKey = "cyvidex.auth.userId";
    private const string DisplayNameKey = "cyvidex.auth.displayName";
    private static readonly TimeSpan ExpiryMargin = TimeSpan.FromMinutes(1);

    private readonly Auth0Client _client;
    private readonly string? _audience;
    private readonly ILogger<MauiAuthState> _logger;
    /// <summary>
    /// Token fields and storage writes change only while this one slot is held. Two callers that
    /// both need a renewal therefore run one after the other, and the second finds the fresh token
    /// instead of sending the refresh token again.
    /// </summary>
    private readonly SemaphoreSlim _tokenLock = new(1, 1);
    private readonly Task _restored;

    private bool _signedIn;
    private string? _accessToken;
    private DateTimeOffset _accessTokenExpires;
    private string? _refreshToken;

    public MauiAuthState(Auth0Client client, IConfiguration configuration, ILogger<MauiAuthState> logger)
    {
        _client = client;
        _audience = configuration["Auth0:Audience"];
        _logger = logger;
        _restored = RestoreAsync();
    }

    public bool IsLoggedIn => _signedIn;
    public string? UserId { get; private set; }
    public string? DisplayName { get; private set; }

    public event Action? OnAuthChanged;

    public async Task LoginAsync(string? connection = null, string? screenHint = null)
    {
        // Waiting here keeps RestoreAsync from writing its older stored values over the session
        // this login is about to set.
        await _restored;
        var extra = new Dictionary<string, string>();
        if (!string.IsNullOrWhiteSpace(_audience)) extra["audience"] = _audience;
        if (!string.IsNullOrWhiteSpace(connection)) extra["connection"] = connection;
        if (!string.IsNullOrWhiteSpace(screenHint)) extra["screen_hint"] = screenHint;

        var result = await _client.LoginAsync(extra);
        if (result.IsError)
        {
            // A cancelled or failed sign-in leaves the user signed out.
            _logger.LogWarning("Auth0 sign-in did not complete: {Error} {Description}", result.Error, result.ErrorDescription);
            return;
        }

        var user = result.User;
        await _tokenLock.WaitAsync();
        try
        {
            _accessToken = result.AccessToken;
            _accessTokenExpires = result.AccessTokenExpiration;
            // An empty refresh token is kept as null, so StoreAsync removes the stored key and the
            // next launch starts signed out.
            _refreshToken = string.IsNullOrEmpty(result.RefreshToken) ? null : result.RefreshToken;
            UserId = user.FindFirst("sub")?.Value;
            // Falls back from name to nickname to email, and stays null when none of these claims
            // is present.
            DisplayName = user.FindFirst("name")?.Value ?? user.FindFirst("nickname")?.Value ?? user.FindFirst("email")?.Value;
            _signedIn = true;
            await StoreAsync(RefreshTokenKey, _refreshToken);
            await StoreAsync(UserIdKey, UserId);
            await StoreAsync(DisplayNameKey, DisplayName);
        }
        finally
        {
            _tokenLock.Release();
        }
        OnAuthChanged?.Invoke();
    }

    public async Task LogoutAsync()
    {
        await _restored;
        try
        {
            await _client.LogoutAsync();
        }
        finally
        {
            // The local session ends even when the browser sign-out could not finish.
            await _tokenLock.WaitAsync();
            try
            {
                ClearSession();
            }
            finally
            {
                _tokenLock.Release();
            }
            OnAuthChanged?.Invoke();
        }
    }

    public async Task<string?> GetAccessTokenAsync(CancellationToken ct = default)
    {
        await _restored.WaitAsync(ct);
        bool signedOut;
        await _tokenLock.WaitAsync(ct);
        try
        {
            if (!_signedIn) return null;
            // With the one-minute margin, a token expiring at 12:30 is returned until 12:29 and
            // renewed from then on.
            if (_accessToken is not null && _accessTokenExpires - ExpiryMargin > DateTimeOffset.UtcNow) return _accessToken;
            // With no refresh token nothing can be renewed, so the held token is returned as is,
            // even past its margin and even when it is null.
            if (_refreshToken is null) return _accessToken;

            var result = await _client.RefreshTokenAsync(_refreshToken, cancellationToken: ct);
            if (!result.IsError)
            {
                _accessToken = result.AccessToken;
                _accessTokenExpires = result.AccessTokenExpiration;
                // Storage is written only for a new refresh token that differs from the held one,
                // so a server that keeps the same token causes no write.
                if (!string.IsNullOrEmpty(result.RefreshToken) && result.RefreshToken != _refreshToken)
                {
                    _refreshToken = result.RefreshToken;
                    await StoreAsync(RefreshTokenKey, _refreshToken);
                }
                return _accessToken;
            }

            _logger.LogWarning("Auth0 token renewal failed: {Error}; signing out", result.Error);
            ClearSession();
            // The event is raised after the semaphore release below, because a handler may call
            // back into this class and would otherwise wait on the held slot.
            signedOut = true;
        }
        finally
        {
            _tokenLock.Release();
        }
        if (signedOut) OnAuthChanged?.Invoke();
        return null;
    }

    /// <summary>Picks up the session a previous run left in secure storage.</summary>
    private async Task RestoreAsync()
    {
        try
        {
            var refreshToken = await SecureStorage.Default.GetAsync(RefreshTokenKey);
            // No stored refresh token means no saved session, so the id and name are not read.
            if (string.IsNullOrEmpty(refreshToken)) return;
            _refreshToken = refreshToken;
            UserId = await SecureStorage.Default.GetAsync(UserIdKey);
            DisplayName = await SecureStorage.Default.GetAsync(DisplayNameKey);
            // The user is marked signed in while no access token is held yet, so the first
            // GetAccessTokenAsync call goes straight to renewal.
            _signedIn = true;
        }
        catch (Exception ex)
        {
            // A failed storage read leaves every field at its default, so the app starts signed
            // out and no event is raised.
            _logger.LogWarning(ex, "Auth0 session could not be read from secure storage; starting signed out");
            return;
        }
        OnAuthChanged?.Invoke();
    }

    private void ClearSession()
    {
        _signedIn = false;
        _accessToken = null;
        _accessTokenExpires = default;
        _refreshToken = null;
        UserId = null;
        DisplayName = null;
        SecureStorage.Default.Remove(RefreshTokenKey);
        SecureStorage.Default.Remove(UserIdKey);
        SecureStorage.Default.Remove(DisplayNameKey);
    }

    private static Task StoreAsync(string key, string? value)
    {
        // A null value removes the key instead of writing it, so a missing id or name also clears
        // what an earlier sign-in stored.
        if (value is null)
        {
            SecureStorage.Default.Remove(key);
            return Task.CompletedTask;
        }
        return SecureStorage.Default.SetAsync(key, value);
    }
}
