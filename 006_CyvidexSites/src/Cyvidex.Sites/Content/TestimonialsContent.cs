/*
 * Immutable testimonial record; explicit init properties copy each defaulted constructor argument
 * and stay settable in with-expressions.
 */
namespace Cyvidex.Sites.Content;

public record TestimonialContent(string Name = "", string Position = "", string Quote = "", Guid Image = default)
{
    public string Name { get; init; } = Name;
    public string Position { get; init; } = Position;
    public string Quote { get; init; } = Quote;
    public Guid Image { get; init; } = Image;
}
