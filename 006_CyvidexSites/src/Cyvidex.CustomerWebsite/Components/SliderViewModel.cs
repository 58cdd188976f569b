using Cyvidex.SiteForge.Shared.Content.Company;
using System.Collections.Generic;

namespace Cyvidex.CustomerWebsite.Components;

/// <summary>
/// Represents the view model for a slider component which shows promo images and advertisment messages.
/// </summary>
public class SliderViewModel
{
    /// <summary>
    /// Gets or sets the collection of image filenames associated with the company.
    /// </summary>
    public List<string> Images { get; set; } = new List<string>();

    /// <summary>
    /// Gets or sets the base folder for image resolution.
    /// </summary>
    public string Folder { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the name of the company.
    /// </summary>
    public string CompanyName { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets all available collection of slogans associated with the company.
    /// </summary>
    public List<string> Slogans { get; set; } = new List<string>();

    /// <summary>
    /// Gets or sets the banner image (Shows if the Images list is completly empty).
    /// </summary>
    public string BannerImage { get; set; } = string.Empty;
}
