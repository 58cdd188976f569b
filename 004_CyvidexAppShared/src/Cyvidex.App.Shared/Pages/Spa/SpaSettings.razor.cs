/*
 * Shows the organization settings form and the invite link card for whichever org is active when
 * the page initializes, under a browser title built from two localized strings. The active org id
 * is read once into _orgId and both child components receive it from there, so later changes to
 * the active gym are not seen by this page instance. The _loading flag switches RenderBody between
 * a progress bar and the two children.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;
using CommonResource = Cyvidex.App.Shared.Resources.Common;

namespace Cyvidex.App.Shared.Pages.Spa;

/// <summary>
/// Spa settings — the shared <c>OrgSettingsForm</c> for the active org,
/// followed by the org's invite link card. Gated by SpaAdminGuard.
/// </summary>
[Route("/spa/settings")]
public class SpaSettings : ComponentBase
{
    [Inject] private ILogger<SpaSettings> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<CommonResource> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Spa.SpaSettings> L { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;

    private bool _loading = true;
    private Guid? _orgId;

    protected override void OnInitialized()
    {
        // No await comes before these assignments, so _orgId and _loading are settled before the
        // first render. A null id is logged and passed on as it is.
        _orgId = ActiveGym.ActiveGymId;
        _loading = false;
        Logger.LogInformation(
            "Spa.Settings.Page loaded for org {OrgId}, hasOrg={HasOrg}",
            _orgId, _orgId.HasValue);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, (string)CL["AppTitle"]);
            // The title is built from three content frames: the app name, a dash separator, then
            // the page name.
            title.AddContent(3, " — ");
            title.AddContent(4, (string)L["SpaSettings"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<SpaAdminGuard>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(7);
            guard.AddComponentParameter(8, "Title", (string)L["SpaSettings"]);
            guard.AddComponentParameter(9, "Subtitle", (string)L["SettingsSubtitle"]);
            guard.AddAttribute(10, "ChildContent", (RenderFragment)RenderBody);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder body)
    {
        // While loading, only the indeterminate bar renders, and the form and card are skipped.
        if (_loading)
        {
            body.OpenComponent<MudProgressLinear>(11);
            body.AddComponentParameter(12, "Indeterminate", true);
            body.AddComponentParameter(13, "Color", Color.Primary);
            body.AddComponentParameter(14, "Class", "mb-4");
            body.CloseComponent();
            return;
        }

        body.OpenElement(15, "div");
        body.AddAttribute(16, "data-testid", "spa-settings-form");
        body.OpenComponent<OrgSettingsForm>(17);
        // OrgSettingsForm takes the nullable id unchanged.
        body.AddComponentParameter(18, "OrgId", _orgId);
        body.CloseComponent();
        body.CloseElement();

        body.OpenElement(19, "div");
        body.AddAttribute(20, "class", "mt-4");
        body.OpenComponent<InviteLinkCard>(21);
        // InviteLinkCard takes a non-nullable Guid, so a missing org is passed as Guid.Empty.
        body.AddComponentParameter(22, "OrganizationId", _orgId ?? Guid.Empty);
        body.CloseComponent();
        body.CloseElement();
    }
}
