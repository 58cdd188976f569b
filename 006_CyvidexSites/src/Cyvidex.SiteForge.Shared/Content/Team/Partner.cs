/*
 * Holds a partner's name, logo, description and link as strings defaulting to empty.
 */
namespace Cyvidex.SiteForge.Shared.Content.Team;

public class Partner
{
    public string Name { get; set; } = string.Empty;
    public string Logo { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Link { get; set; } = string.Empty;
}
