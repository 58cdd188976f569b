/*
 * Renders the privacy notice at /legal/privacy by setting the tab title and handing everything
 * else to LegalDocument. The page supplies its heading, last-updated text and draft-disclaimer
 * string, an ordered list of sixteen section slugs, and its own localizer as parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources.Layout;
using LegalStrings = Cyvidex.App.Shared.Resources.Pages.Legal;
using Common = Cyvidex.App.Shared.Resources.Common;

namespace Cyvidex.App.Shared.Pages.Legal;

/// <summary>
/// Data-protection notice (GDPR).
/// </summary>
[Route("/legal/privacy")]
public class Privacy : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Footer> FL { get; set; } = default!;
    [Inject] private IStringLocalizer<LegalStrings.Privacy> L { get; set; } = default!;

    /// <summary>
    /// Section slugs, passed to LegalDocument in this order. The array is static, so every instance
    /// and every render hands over the same reference.
    /// </summary>
    private static readonly string[] _sections =
    {
        "Intro", "Controller", "Dpo", "Categories", "ConnectedHealth", "LawfulBasis",
        "Recipients", "Transfers", "Retention", "Cookies", "Rights", "Deletion",
        "Complaint", "AutomatedDecisions", "Security", "Changes"
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            // The tab title uses the footer's LegalPrivacy string rather than this page's Title,
            // so it matches the footer wording.
            title.AddContent(4, FL["LegalPrivacy"].Value);
        }));
        builder.CloseComponent();

        // Every visible part of the page below the tab title comes from LegalDocument.
        builder.OpenComponent<LegalDocument>(5);
        builder.AddComponentParameter(6, "Title", L["Title"].Value);
        builder.AddComponentParameter(7, "LastUpdated", L["LastUpdated"].Value);
        builder.AddComponentParameter(8, "DraftDisclaimer", L["DraftDisclaimer"].Value);
        builder.AddComponentParameter(9, "SectionSlugs", (IEnumerable<string>)_sections);
        // Cast to the non-generic interface so that LegalDocument can accept a localizer for any
        // page's resources.
        builder.AddComponentParameter(10, "Localizer", (IStringLocalizer)L);
        builder.CloseComponent();
    }
}
