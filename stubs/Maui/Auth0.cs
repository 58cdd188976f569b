// Stand-in for Auth0's MAUI sign-in client (Auth0.OidcClient.MAUI) and the IdentityModel.OidcClient results it returns,
// not the real thing: there is no browser sign-in here, so signing in and renewing report an error result (no tokens);
// signing out succeeds.
using System.Security.Claims;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string Scope { get; set; } = string.Empty;
        public string? RedirectUri { get; set; }
        public string? PostLogoutRedirectUri { get; set; }
    }

    public class Auth0Client(Auth0ClientOptions options)
    {
        private const string NotAvailable = "Sign-in is not available here (no browser sign-in on this machine).";

        /// <summary>
        /// Always returns an error result without tokens; the real Auth0Client opens a browser
        /// sign-in and returns tokens on success.
        /// </summary>
        public Task<LoginResult> LoginAsync(object? extraParameters = null, CancellationToken cancellationToken = default)
            => Task.FromResult(new LoginResult("not_available", $"{NotAvailable} ({options.Domain})"));

        /// <summary>
        /// Reports Success without opening a browser or ending any session, unlike the real client.
        /// </summary>
        public Task<BrowserResultType> LogoutAsync(bool federated = false, object? extraParameters = null, CancellationToken cancellationToken = default)
            => Task.FromResult(BrowserResultType.Success);

        public Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken, object? extraParameters = null, CancellationToken cancellationToken = default)
            => Task.FromResult(new RefreshTokenResult("not_available"));
    }
}

namespace IdentityModel.OidcClient
{
    public class LoginResult(string error, string? errorDescription = null)
    {
        public bool IsError => Error is not null;
        public string? Error { get; } = error;
        public string? ErrorDescription { get; } = errorDescription;
        public string AccessToken { get; } = string.Empty;
        public DateTimeOffset AccessTokenExpiration { get; }
        public string? RefreshToken { get; }
        public ClaimsPrincipal User { get; } = new(new ClaimsIdentity());
    }
}

namespace IdentityModel.OidcClient.Results
{
    public class RefreshTokenResult(string error)
    {
        public bool IsError => Error is not null;
        public string? Error { get; } = error;
        public string AccessToken { get; } = string.Empty;
        public DateTimeOffset AccessTokenExpiration { get; }
        public string? RefreshToken { get; }
    }
}

namespace IdentityModel.OidcClient.Browser
{
    public enum BrowserResultType
    {
        HttpError,
        Success,
        Timeout,
        UserCancel,
        UnknownError,
    }
}
