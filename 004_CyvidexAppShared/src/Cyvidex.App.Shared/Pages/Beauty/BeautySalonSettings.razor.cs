/*
 * Routes /beauty/settings to a salon settings page: a localized browser title, then, behind the
 * beauty salon admin guard, a page shell holding the organization settings form and an invite link
 * card. The organization id is read from the active gym state once, during initialization, and
 * logged there. Both child components receive it from that field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Beauty;

[Route("/beauty/settings")]
public class BeautySalonSettings : ComponentBase
{
    [Inject] private ILogger<BeautySalonSettings> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Beauty.BeautySalonSettings> L { get; set; } = null!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = null!;

    /// <summary>
    /// Copy of the active gym id taken at initialization. It is null when no gym is active, and it
    /// is not refreshed if the active gym changes later.
    /// </summary>
    private Guid? _orgId;
    /// <summary>
    /// While this is true, the shell shows only an indeterminate progress bar and skips the form
    /// and the invite card.
    /// </summary>
    private bool _loading = true;

    protected override void OnInitialized()
    {
        _orgId = ActiveGym.ActiveGymId;
        _loading = false;
        // Logs both the id and whether one is present, so a page load without an active org is
        // easy to pick out.
        Logger.LogInformation(
            "Beauty.Settings.Page loaded for org {OrgId}, hasOrg={HasOrg}",
            _orgId,
            _orgId.HasValue);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["BeautySalonSettings"].Value);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        // The title sits outside the guard, so it is emitted whatever the guard does with its
        // content.
        builder.OpenComponent<BeautySalonAdminGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(8);
            guard.AddComponentParameter(9, "Title", L["BeautySalonSettings"].Value);
            guard.AddComponentParameter(10, "Subtitle", L["SettingsSubtitle"].Value);
            guard.AddAttribute(11, "ChildContent", (RenderFragment)(shell =>
            {
                if (_loading)
                {
                    shell.OpenComponent<MudProgressLinear>(12);
                    shell.AddComponentParameter(13, "Indeterminate", true);
                    shell.AddComponentParameter(14, "Color", Color.Primary);
                    shell.AddComponentParameter(15, "Class", "mb-4");
                    shell.CloseComponent();
                    return;
                }

                shell.OpenElement(16, "div");
                shell.AddAttribute(17, "data-testid", "beauty-settings-form");
                shell.OpenComponent<OrgSettingsForm>(18);
                // The form receives the nullable id unchanged, null included.
                shell.AddComponentParameter(19, "OrgId", _orgId);
                shell.CloseComponent();
                shell.CloseElement();
                shell.AddMarkupContent(20, "\r\n                ");

                shell.OpenElement(21, "div");
                shell.AddAttribute(22, "class", "mt-4");
                shell.OpenComponent<InviteLinkCard>(23);
                // The invite card takes a non-null Guid, so a missing organization is passed as
                // Guid.Empty.
                shell.AddComponentParameter(24, "OrganizationId", _orgId ?? Guid.Empty);
                shell.CloseComponent();
                shell.CloseElement();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
