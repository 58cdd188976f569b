/*
 * Holds a platform name and URL pair, both defaulting to empty.
 */
namespace Cyvidex.SiteForge.Shared.Content.Company;

public class SocialLink
{
    public string Platform { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
}
