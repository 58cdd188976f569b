namespace Cyvidex.SiteForge.Shared.Content.Company;

/// <summary>
/// Every string defaults to empty and every list to a new empty list, so views can read them
/// without null checks. Video is the only member that can be null.
/// </summary>
public class General
{
    public string CompanyName { get; set; } = string.Empty;

    public string LogoImage { get; set; } = string.Empty;

    public string BannerImage { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public string DescriptionImage { get; set; } = string.Empty;

    public string ShortDescription { get; set; } = string.Empty;

    public string ShortDescriptionImage { get; set; } = string.Empty;
    
    public List<string> Offers { get; set; } = new List<string>();
    
    public List<Slogan> Slogans { get; set; } = new List<Slogan>();
    
    public List<SocialLink> SocialLinks { get; set; } = new List<SocialLink>();

    public List<string> GalleryImages { get; set; } = new List<string>();

    /// <summary>
    /// Optional video embedded on the site.
    /// <see langword="null"/> when no video has been configured —
    /// the view must check for <see langword="null"/> before rendering.
    /// </summary>
    public VideoLink? Video { get; set; }
}
