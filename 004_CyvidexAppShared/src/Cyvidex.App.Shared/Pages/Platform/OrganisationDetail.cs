/*
 * Shows and edits one organisation for the platform admin, with all output placed inside
 * PlatformGuard. Loading searches the paged platform organisation list for OrgId and then seeds
 * the editable fee from the match. Rendering shows a progress bar, a not-found state or the detail
 * card, depending on _loading and _org. Saving sends _fee to the API and, on success, replaces the
 * local copy so the card matches the stored value. Failures are logged, and a failed save is also
 * reported in a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Platform;

/// <summary>
/// One organisation for the platform admin (<c>/platform/organisations/{id}</c>, opened from the organisation and
/// gym lists): its name, address and description, and the application fee the platform takes on its payments.
/// </summary>
[Route("/platform/organisations/{OrgId:guid}")]
public class OrganisationDetail : ComponentBase
{
    private const string ErrorIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>";
    private const string OrganisationsHref = "/platform/organisations";

    [Inject] private ILogger<OrganisationDetail> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.Platform.OrganisationDetail> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    [Parameter] public Guid OrgId { get; set; }

    /// <summary>
    /// Stays null both while loading and when no page held OrgId or the load threw. RenderBody
    /// tells these cases apart with _loading.
    /// </summary>
    private GymDto? _org;
    private bool _loading = true;
    /// <summary>
    /// The editable fee, bound to the numeric field, which limits it to 0 through 100. It can
    /// differ from _org's stored fee until a save succeeds.
    /// </summary>
    private decimal _fee;
    /// <summary>
    /// True while a save request is in flight. It disables the save button and swaps its label to
    /// Loading.
    /// </summary>
    private bool _saving;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PlatformGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        // Loading is checked first because _org is also null before the search has finished.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(2);
            builder.AddComponentParameter(3, "Indeterminate", true);
            builder.AddComponentParameter(4, "Color", Color.Primary);
            builder.CloseComponent();
            return;
        }

        // Reached when the search ended without a match or threw. The call to action links back to
        // the organisations list.
        if (_org is null)
        {
            builder.OpenComponent<EmptyState>(5);
            builder.AddComponentParameter(6, "Icon", ErrorIcon);
            builder.AddComponentParameter(7, "Message", L["NotFound"].Value);
            builder.AddAttribute(8, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(9);
                cta.AddComponentParameter(10, "Href", OrganisationsHref);
                cta.AddComponentParameter(11, "Variant", Variant.Outlined);
                cta.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, CL["PlatformOrganisations"].Value)));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<PageShell>(14);
        builder.AddComponentParameter(15, "Title", _org.Name);
        builder.AddComponentParameter(16, "Subtitle", _org.Slug);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)RenderOrganisation);
        builder.CloseComponent();
    }

    private void RenderOrganisation(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageBackLink>(18);
        builder.AddComponentParameter(19, "Href", OrganisationsHref);
        builder.AddComponentParameter(20, "Label", CL["PlatformOrganisations"].Value);
        builder.AddComponentParameter(21, "Class", "mb-4");
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(22);
        builder.AddComponentParameter(23, "Class", "pa-4");
        builder.AddComponentParameter(24, "Elevation", 2);
        builder.AddComponentParameter(25, "Style", "border-radius: 16px;");
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(paper =>
        {
            // _org is non-null here because RenderBody renders this card only after its null
            // check. The description paragraph appears only when the text is not blank.
            if (!string.IsNullOrWhiteSpace(_org!.Description))
            {
                paper.OpenComponent<MudText>(27);
                paper.AddComponentParameter(28, "Class", "mb-4");
                paper.AddAttribute(29, "ChildContent", (RenderFragment)(text => text.AddContent(30, _org.Description)));
                paper.CloseComponent();
            }

            paper.OpenComponent<MudNumericField<decimal>>(31);
            paper.AddComponentParameter(32, "Label", L["ApplicationFee"].Value);
            paper.AddComponentParameter(33, "HelperText", L["ApplicationFeeHelp"].Value);
            paper.AddComponentParameter(34, "Min", 0m);
            paper.AddComponentParameter(35, "Max", 100m);
            paper.AddComponentParameter(36, "Variant", Variant.Outlined);
            paper.AddComponentParameter(37, "data-testid", "org-app-fee");
            paper.AddComponentParameter(38, "Value", _fee);
            paper.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => _fee = v));
            paper.CloseComponent();

            paper.OpenComponent<MudButton>(40);
            paper.AddComponentParameter(41, "Class", "mt-4");
            paper.AddComponentParameter(42, "Color", Color.Primary);
            paper.AddComponentParameter(43, "Variant", Variant.Filled);
            paper.AddComponentParameter(44, "Disabled", _saving);
            paper.AddComponentParameter(45, "data-testid", "org-app-fee-save");
            paper.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveFeeAsync));
            paper.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, (_saving ? CL["Loading"] : CL["Save"]).Value)));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The organisation is found in the platform's organisation list, page by page.
            for (var page = 0; _org is null; page++)
            {
                // Each request asks for PagedRequest.MaxPageSize items, which keeps the number of
                // round trips low.
                var result = await Api.GetPlatformOrgsPagedAsync(new PagedRequest(page, PagedRequest.MaxPageSize));
                _org = result.Items.FirstOrDefault(o => o.Id == OrgId);
                // The loop stops on an empty page or once this page reaches TotalCount, and the
                // loop condition ends it as soon as a match is found. For example, with TotalCount
                // 250 and PageSize 100, it stops after page 2, because 3 × 100 ≥ 250.
                if (result.Items.Count == 0 || (page + 1) * result.PageSize >= result.TotalCount) break;
            }
            // With no match, the fee field starts at 0.
            _fee = _org?.ApplicationFeePercent ?? 0m;
        }
        catch (Exception ex)
        {
            // The error is only logged. _org is still null at this point, so the not-found state
            // is shown.
            Logger.LogWarning(ex, "Platform.Organisation.Load failed orgId={OrgId}", OrgId);
        }
        finally
        {
            // Cleared in finally so the progress bar does not stay up after a failure.
            _loading = false;
        }
    }

    private async Task SaveFeeAsync()
    {
        _saving = true;
        try
        {
            await Api.SetOrgApplicationFeeAsync(OrgId, _fee);
            // The local copy is replaced only after the API call returns. A failed save therefore
            // leaves _org's fee unchanged, while _fee keeps the unsaved edit.
            _org = _org! with { ApplicationFeePercent = _fee };
            Snackbar.Add(L["FeeSaved"].Value, Severity.Success);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Platform.Organisation.SetAppFee failed orgId={OrgId}", OrgId);
            Snackbar.Add(L["FeeSaveFailed"].Value, Severity.Error);
        }
        finally
        {
            // Reset in finally so the button is enabled again after both success and failure.
            _saving = false;
        }
    }
}
