using System.Security.Claims;

namespace Cyvidex.Data.Services;

/// <summary>
/// Single source of truth for the "is this an E2E-suite caller?" check used by the
/// curated-content read scopes. A caller whose email carries the suite's reserved
/// @cyvidex.test marker is treated as an E2E caller.
/// </summary>
public static class E2eTestContent
{
    public const string E2eEmailSuffix = "@cyvidex.test";

    public static bool IsE2eCaller(ClaimsPrincipal? user)
    {
        if (user == null || user.Identity is not { IsAuthenticated: true }) return false;
        // The short "email" claim is preferred over ClaimTypes.Email. An unauthenticated principal
        // never counts, even when it carries an email claim.
        var email = user.FindFirst("email")?.Value
                    ?? user.FindFirst(ClaimTypes.Email)?.Value;
        return IsE2eCaller(email);
    }

    public static bool IsE2eCaller(string? email)
        => !string.IsNullOrWhiteSpace(email)
           && email.EndsWith(E2eEmailSuffix, StringComparison.OrdinalIgnoreCase);
}
