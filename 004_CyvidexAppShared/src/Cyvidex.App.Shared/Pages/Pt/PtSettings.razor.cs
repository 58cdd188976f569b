/*
 * Shows the organization settings page behind PtAdminGuard. On initialization it calls the PT
 * studio stats endpoint only to read the organization id, and once that call returns it renders
 * OrgSettingsForm and an InviteLinkCard for that id. Until then a progress bar stands in for both,
 * so neither child is built before the lookup has finished.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Pt;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Pt;

/// <summary>
/// Org settings screen for the owner — org settings form and invite link.
/// Resolves the org via the studio-stats endpoint (which exposes organizationId).
/// </summary>
[Route("/pt/settings")]
public class PtSettings : ComponentBase
{
    private bool _loading = true;
    /// <summary>
    /// Null until the stats call returns, and it stays null if the call returns no stats or no
    /// organization id.
    /// </summary>
    private Guid? _orgId;

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.Pt.PtSettings> L { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.AddContent(2, (string)CL["AppTitle"]);
            __builder2.AddMarkupContent(3, " — ");
            __builder2.AddContent(4, (string)L["PtSettings"]);
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(5, "\r\n\r\n");
        __builder.OpenComponent<PtAdminGuard>(6);
        __builder.AddAttribute(7, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<PageShell>(8);
            __builder2.AddComponentParameter(9, "Title", (string)L["PtSettings"]);
            __builder2.AddComponentParameter(10, "Subtitle", (string)L["SettingsSubtitle"]);
            __builder2.AddAttribute(11, "ChildContent", (RenderFragment)((__builder3) => {
                // Returning here keeps the form and the invite card out of the tree while loading,
                // so both first render with the resolved _orgId.
                if (_loading)
                {
                    __builder3.OpenComponent<MudProgressLinear>(12);
                    __builder3.AddComponentParameter(13, "Indeterminate", true);
                    __builder3.AddComponentParameter(14, "Color", Color.Primary);
                    __builder3.AddComponentParameter(15, "Class", "mb-4");
                    __builder3.CloseComponent();
                    return;
                }
                __builder3.OpenComponent<OrgSettingsForm>(16);
                // The form receives the nullable id as is, so a failed lookup reaches it as null.
                __builder3.AddComponentParameter(17, "OrgId", _orgId);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(18, "\r\n                ");
                __builder3.OpenElement(19, "div");
                __builder3.AddAttribute(20, "class", "mt-4");
                __builder3.OpenComponent<InviteLinkCard>(21);
                // The card is given Guid.Empty when no id was found, unlike the form above, which
                // gets the null itself.
                __builder3.AddComponentParameter(22, "OrganizationId", _orgId ?? Guid.Empty);
                __builder3.CloseComponent();
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Runs once when the component initializes. Everything in the stats response except
    /// OrganizationId is discarded, and the page re-renders after this completes so the progress
    /// bar gives way to the form.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        var stats = await Api.GetPtStudioStatsAsync();
        _orgId = stats?.OrganizationId;
        _loading = false;
    }
}
