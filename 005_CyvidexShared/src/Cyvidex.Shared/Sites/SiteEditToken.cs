/*
 * Issues and checks signed tokens that bind a user to one website until an expiry time. Create
 * joins a version tag, website id, user id and Unix expiry seconds with dots, then appends an
 * HMAC-SHA256 of that text. TryValidate splits a token and rebuilds the same payload from the
 * embedded fields. It recomputes and compares the signature, and only after that checks expiry and
 * the expected website. Both sides depend on BuildPayload producing identical text for identical
 * values.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Cyvidex.Shared.Sites;

public static partial class SiteEditToken
{
    private const string Version = "v1";
    /// <summary>
    /// Four payload fields plus the signature. "N" GUIDs have 32 hex digits with no dots, and the
    /// expiry is digits only, so a well-formed token splits into exactly five parts.
    /// </summary>
    private const int PartCount = 5;

    public static string Create(
        string signingKey,
        Guid websiteId,
        Guid userId,
        DateTimeOffset expiresAt
    )
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(signingKey);

        var payload = BuildPayload(websiteId, userId, expiresAt.ToUnixTimeSeconds());
        // HMAC-SHA256 yields 32 bytes, which encode to 44 Base64 characters with one '=' pad.
        // Trimming the pad leaves 43 URL-safe characters.
        return $"{payload}.{ToBase64Url(Sign(signingKey, payload))}";
    }

    public static bool TryValidate(
        string signingKey,
        string? token,
        Guid expectedWebsiteId,
        DateTimeOffset now,
        out Guid userId,
        out SiteEditTokenFailure failure
    )
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(signingKey);

        userId = Guid.Empty;
        // Malformed remains the reported failure for every early return before the signature
        // comparison.
        failure = SiteEditTokenFailure.Malformed;

        if (string.IsNullOrWhiteSpace(token))
        {
            return false;
        }

        var parts = token.Split('.');
        if (parts.Length != PartCount)
        {
            return false;
        }

        if (!string.Equals(parts[0], Version, StringComparison.Ordinal))
        {
            return false;
        }

        if (!Guid.TryParseExact(parts[1], "N", out var embeddedWebsiteId))
        {
            return false;
        }

        if (!Guid.TryParseExact(parts[2], "N", out var embeddedUserId))
        {
            return false;
        }

        // NumberStyles.None accepts digits only, so a leading sign, surrounding spaces or "1e9"
        // all fail here.
        if (!long.TryParse(parts[3], NumberStyles.None, CultureInfo.InvariantCulture, out var expiry))
        {
            return false;
        }

        if (!TryFromBase64Url(parts[4], out var provided))
        {
            return false;
        }

        // The signature is checked before expiry and website. A token with a wrong signature
        // therefore reports BadSignature whatever its fields claim.
        var expected = Sign(signingKey, BuildPayload(embeddedWebsiteId, embeddedUserId, expiry));
        if (provided.Length != expected.Length || !CryptographicOperations.FixedTimeEquals(provided, expected))
        {
            failure = SiteEditTokenFailure.BadSignature;
            return false;
        }

        // An expiry exactly equal to now already counts as expired.
        if (DateTimeOffset.FromUnixTimeSeconds(expiry) <= now)
        {
            failure = SiteEditTokenFailure.Expired;
            return false;
        }

        if (embeddedWebsiteId != expectedWebsiteId)
        {
            failure = SiteEditTokenFailure.WrongWebsite;
            return false;
        }

        userId = embeddedUserId;
        failure = SiteEditTokenFailure.Valid;
        return true;
    }

    private static string BuildPayload(Guid websiteId, Guid userId, long expiryUnix) =>
        string.Create(CultureInfo.InvariantCulture, $"{Version}.{websiteId:N}.{userId:N}.{expiryUnix}");

    private static byte[] Sign(string signingKey, string payload) =>
        HMACSHA256.HashData(Encoding.UTF8.GetBytes(signingKey), Encoding.UTF8.GetBytes(payload));

    private static string ToBase64Url(byte[] value) =>
        Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
