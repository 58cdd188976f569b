/*
 * Holds a feature's name, description, area and image, all strings defaulting to empty.
 */
namespace Cyvidex.SiteForge.Shared.Content.Team;

public class Feature
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Area { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
}
