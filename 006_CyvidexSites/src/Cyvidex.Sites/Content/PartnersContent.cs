/*
 * Immutable partner record with all-defaulted constructor arguments; its logo is a string, not a
 * Guid image reference.
 */
namespace Cyvidex.Sites.Content;

public record PartnerContent(string Name = "", string Logo = "", string Description = "", string Link = "")
{
    public string Name { get; init; } = Name;
    public string Logo { get; init; } = Logo;
    public string Description { get; init; } = Description;
    public string Link { get; init; } = Link;
}
