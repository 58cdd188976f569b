namespace Cyvidex.App.Shared.Pages.Legal;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Legal;

/// <summary>Public account-and-data-deletion page. Sets the page title and renders the .resx copy through the
/// Components/LegalDocument wrapper, which builds a table of contents from the section slugs.</summary>
[Route("/legal/account-deletion")]
public class AccountDeletion : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.Legal.AccountDeletion> L { get; set; } = null!;

    /// <summary>The page's H2 sections, in document order — consumed by LegalDocument as its section slugs.</summary>
    private static readonly string[] _sections =
    [
        "Intro",
        "WhileSignedIn",
        "CannotSignIn",
        "Timeline",
        "WhatIsDeleted",
        "WhatIsRetained",
        "Contact",
    ];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers must stay constant per source position so Blazor can diff renders. The
        // nested fragment continues at 2–4, and the outer frames resume at 5.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            // The tab title reads "AppTitle — Title", both resolved in the current culture.
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddContent(3, " — ");
            title.AddContent(4, L["Title"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<LegalDocument>(5);
        builder.AddComponentParameter(6, "Title", L["Title"].Value);
        builder.AddComponentParameter(7, "LastUpdated", L["LastUpdated"].Value);
        builder.AddComponentParameter(8, "DraftDisclaimer", L["DraftDisclaimer"].Value);
        builder.AddComponentParameter(9, "SectionSlugs", (IEnumerable<string>)_sections);
        // Hands over this page's own localizer so LegalDocument looks up the section copy in this
        // page's .resx.
        builder.AddComponentParameter(10, "Localizer", (IStringLocalizer)L);
        builder.CloseComponent();
    }
}
