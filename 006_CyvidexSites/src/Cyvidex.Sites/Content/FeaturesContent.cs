/*
 * Immutable feature record whose constructor arguments all have defaults, so it can be built with
 * none supplied.
 */
namespace Cyvidex.Sites.Content;

public record FeatureContent(string Name = "", string Description = "", string Area = "", Guid Image = default)
{
    public string Name { get; init; } = Name;
    public string Description { get; init; } = Description;
    public string Area { get; init; } = Area;
    public Guid Image { get; init; } = Image;
}
