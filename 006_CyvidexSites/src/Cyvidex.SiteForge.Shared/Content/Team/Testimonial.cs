/*
 * Holds a testimonial's quote with the quoted person's name, position and image, all strings.
 */
namespace Cyvidex.SiteForge.Shared.Content.Team;

public class Testimonial
{
    public string Name { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string Quote { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
}
