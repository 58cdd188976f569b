/*
 * Exposes one static, read-only list of twelve SiteBlockType values for other code to read.
 */
using Cyvidex.Domain.Entities;

namespace Cyvidex.Sites.Content;

public static class AddableBlockTypes
{
    /// <summary>
    /// An array exposed through IReadOnlyList, so readers get the values in exactly the order
    /// written here.
    /// </summary>
    public static readonly IReadOnlyList<SiteBlockType> Canonical = new[]
    {
        SiteBlockType.Hero,
        SiteBlockType.Gallery,
        SiteBlockType.CustomerQuote,
        SiteBlockType.Video,
        SiteBlockType.ContactForm,
        SiteBlockType.Countdown,
        SiteBlockType.LeadForm,
        SiteBlockType.BrochureDownload,
        SiteBlockType.RichText,
        SiteBlockType.MediaGrid,
        SiteBlockType.Faq,
        SiteBlockType.Banner,
    };
}
