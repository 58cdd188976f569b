/*
 * Holds a video URL and its title, both defaulting to empty.
 */
namespace Cyvidex.SiteForge.Shared.Content.Company;

public class VideoLink
{
    public string Url { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}
