/*
 * Holds a service offer's string Id, name, description and image, all empty by default.
 */
namespace Cyvidex.SiteForge.Shared.Content.Team;

public class ServiceOffer
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
}
