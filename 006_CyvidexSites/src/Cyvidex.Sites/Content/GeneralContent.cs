/*
 * Immutable records holding a site's general content: company text, slogans, images referenced by
 * Guid, offers, an optional video, social links and gallery images.
 */
namespace Cyvidex.Sites.Content;

public record SocialLinkContent(string Platform = "", string Url = "")
{
    public string Platform { get; init; } = Platform;
    public string Url { get; init; } = Url;
}

public record VideoLinkContent(string Url = "", string Title = "")
{
    public string Url { get; init; } = Url;
    public string Title { get; init; } = Title;
}

public record GeneralContent
{
    public string CompanyName { get; init; } = "";
    /// <summary>
    /// Lists start empty rather than null, so readers can enumerate them without null checks.
    /// </summary>
    public List<SloganContent> Slogans { get; init; } = [];
    public Guid LogoImage { get; init; }
    public Guid BannerImage { get; init; }
    public string Description { get; init; } = "";
    public Guid DescriptionImage { get; init; }
    public string ShortDescription { get; init; } = "";
    public Guid ShortDescriptionImage { get; init; }
    public List<string> Offers { get; init; } = [];
    /// <summary>
    /// Video alone is nullable and stays null when no video is given.
    /// </summary>
    public VideoLinkContent? Video { get; init; }
    public List<SocialLinkContent> SocialLinks { get; init; } = [];
    public List<Guid> GalleryImages { get; init; } = [];
}
