using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Cyvidex.CustomerWebsite.Tests")]

namespace Cyvidex.Sites;

/// <summary>
/// Pure host-to-slug extractor used by <see cref="SiteResolutionMiddleware"/>.
///
/// Behaviour:
/// - The apex domain configured via <c>Sites:BaseDomain</c> (e.g. <c>platform.example</c>) is reserved for the platform landing page and intentionally has no slug.
/// - Bare subdomains under the configured base domain extract a slug if it is not in the <see cref="Reserved"/> set (<c>www</c>, <c>app</c>, <c>api</c>).
/// - Hosts outside the configured domain return <see langword="null"/> so the request falls through to the platform default.
/// - Trailing dots are tolerated; port suffixes are stripped before parsing.
/// - The check is case-insensitive.
/// </summary>
public static class SiteSlugResolver
{
    /// <summary>
    /// Extracts a site slug from <paramref name="host"/> given the configured <paramref name="baseDomain"/>.
    /// <para>Examples (with <c>baseDomain = "platform.example"</c>):</para>
    /// <list type="bullet">
    /// <item><c>demo.platform.example</c> → <c>demo</c></item>
    /// <item><c>platform.example</c> → <see langword="null"/> (apex is the platform landing page)</item>
    /// <item><c>www.platform.example</c> → <see langword="null"/> (reserved)</item>
    /// <item><c>app.platform.example</c> → <see langword="null"/> (reserved)</item>
    /// <item><c>example.com</c> → <see langword="null"/> (different domain)</item>
    /// <item><c>demo.platform.example:7062</c> → <c>demo</c></item>
    /// </list>
    /// </summary>
    public static string? SlugFromHost(string? host, string baseDomain)
    {
        if (string.IsNullOrWhiteSpace(host)) return null;
        // Bracketed hosts are IP literals, whose colons would break the port split below. They
        // never yield a slug.
        if (host.TrimStart().StartsWith('[')) return null; // IPv6 literal

        // Drops the port, then whitespace, then trailing dots, e.g. "demo.platform.example.:7062"
        // → "demo.platform.example".
        var bare = host.Split(':', 2)[0].Trim().TrimEnd('.');
        // Requiring the leading dot rejects look-alikes such as "myplatform.example". The bare
        // apex also fails here and yields null.
        if (!bare.EndsWith("." + baseDomain, StringComparison.OrdinalIgnoreCase)) return null;

        // Strips the known ".{baseDomain}" suffix without regex (e.g. "demo.platform.example" → "demo"); anything left with a dot is a deeper subdomain.
        var candidate = bare[..^(baseDomain.Length + 1)];
        // A host such as ".platform.example" leaves an empty candidate, which passes both checks
        // and comes back as an empty slug.
        if (candidate.Contains('.')) return null;
        // The slug is lowercased so "Demo" and "demo" resolve to the same site.
        return Reserved.Contains(candidate) ? null : candidate.ToLowerInvariant();
    }

    /// <summary>
    /// Returns <see langword="true"/> when the host points directly at the platform itself — i.e. the apex of the configured <c>Sites:BaseDomain</c> or a reserved subdomain (<c>www</c>, <c>app</c>, <c>api</c>), with an optional port suffix.
    /// The middleware uses this to branch the 404 response for the apex host onto a friendly "platform landing page" while keeping the canonical site-not-found page for unknown subdomains.
    /// Examples (with <c>baseDomain = "platform.example"</c>):
    /// <list type="bullet">
    /// <item><c>platform.example</c> → <see langword="true"/></item>
    /// <item><c>www.platform.example</c> → <see langword="true"/></item>
    /// <item><c>platform.example:7062</c> → <see langword="true"/></item>
    /// <item><c>demo.platform.example</c> → <see langword="false"/></item>
    /// <item><c>app.platform.example</c> → <see langword="true"/></item>
    /// <item><c>example.com</c> → <see langword="false"/></item>
    /// <item><c>subdomain.www.platform.example</c> → <see langword="false"/></item>
    /// </list>
    /// </summary>
    public static bool IsReservedPlatformHost(string? host, string baseDomain)
    {
        if (string.IsNullOrWhiteSpace(host)) return false;
        if (host.TrimStart().StartsWith('[')) return false;

        // Uses the same port, whitespace and trailing-dot handling as SlugFromHost, so both
        // methods see the same bare host.
        var bare = host.Split(':', 2)[0].Trim().TrimEnd('.');
        // The apex is the one platform host the suffix test below cannot catch.
        if (bare.Equals(baseDomain, StringComparison.OrdinalIgnoreCase))
            return true;
        if (!bare.EndsWith("." + baseDomain, StringComparison.OrdinalIgnoreCase))
            return false;

        var candidate = bare[..^(baseDomain.Length + 1)];
        // Reserved names count only one level deep, so any host with a further dot is false.
        return !candidate.Contains('.') && Reserved.Contains(candidate);
    }

    /// <summary>
    /// Shared by both methods, so a name added here stops resolving as a slug and becomes a
    /// platform host. The comparer makes "WWW" match too.
    /// </summary>
    static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase)
    {
        "www", "app", "api"
    };
}
