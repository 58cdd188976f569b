namespace Cyvidex.Sites.Theme;

/// <summary>
/// Static list of permitted Google Fonts families. Bounds both the
/// network footprint of theme rendering (each font is one extra request
/// the browser makes; an unconstrained value would let a tenant pull in
/// arbitrary fonts) and the set of tenant-controllable strings that
/// can reach the &lt;head&gt; &lt;link&gt; tag we emit.
///
/// All entries are exact Google Fonts family names — the same string you
/// pass to <c>https://fonts.googleapis.com/css2?family={name}</c>. The
/// list is case-sensitive to match Google's own naming.
/// </summary>
public static class FontAllowList
{
    /// <summary>
    /// Membership uses ordinal comparison with no trimming, so " Inter" or "inter" is rejected.
    /// Multi-word names such as "Open Sans" must keep their single inner space.
    /// </summary>
    public static IReadOnlySet<string> Allowed { get; } = new HashSet<string>(StringComparer.Ordinal)
    {
        "Poppins",
        "Roboto",
        "Inter",
        "Open Sans",
        "Lato",
        "Montserrat",
        "Playfair Display",
        "Merriweather",
        "Nunito",
        "Source Sans 3",
    };

    /// <summary>
    /// A null family returns false rather than throwing, so a missing font setting is simply
    /// treated as not allowed.
    /// </summary>
    public static bool IsAllowed(string fontFamily) => Allowed.Contains(fontFamily);
}
