/*
 * Holds a slogan's text and image string, both defaulting to empty.
 */
namespace Cyvidex.SiteForge.Shared.Content.Company;

public class Slogan
{
    public string Text { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
}
