using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Cyvidex.CustomerWebsite.Tests")]

namespace Cyvidex.Sites;

/// <summary>
/// Builds the per-site <c>robots.txt</c> body.
/// Allows all bots and advertises the site's <c>sitemap.xml</c> URL.
/// Pure function, no I/O, no dependency on <c>SiteMapXmlBuilder</c>, so robots.txt keeps working even if url enumeration fails.
/// </summary>
public static class RobotsTxtBuilder
{
    /// <summary>
    /// sitemapUrl is inserted as given, and null gives an empty Sitemap line. Lines end in a bare
    /// \n.
    /// </summary>
    public static string Build(string sitemapUrl)
        => $"User-agent: *\nAllow: /\n\nSitemap: {sitemapUrl}\n";
}
