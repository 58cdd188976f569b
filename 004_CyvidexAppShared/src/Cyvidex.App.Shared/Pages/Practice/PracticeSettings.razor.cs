/*
 * Shows the practice settings page: a browser title joined from two localized strings, then,
 * inside PracticeGuard and PageShell, either a progress bar or the org settings form followed by
 * an invite link card. OnInitializedAsync reads the org id from GetPracticeStatsAsync into _orgId
 * and clears _loading in its finally block, and that flag decides which body the shell renders.
 * The org id comes from the stats call here, not from ActiveOrgScope.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources.Pages.Practice;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using Microsoft.Extensions.Localization;

namespace Cyvidex.App.Shared.Pages.Practice;

[Route("/practice/settings")]
public class PracticeSettings : ComponentBase
{
    [Inject] private ILogger<Cyvidex.App.Shared.Pages.Practice.PracticeSettings> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Practice.PracticeSettings> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts true, so the first render, which Blazor runs while the stats call is still pending,
    /// shows the progress bar rather than a form with no org id.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Null until loading finishes, and it stays null when the stats response is null or carries no
    /// org id.
    /// </summary>
    private Guid? _orgId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, (string)CL["AppTitle"]);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, (string)L["PracticeSettings"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PracticeGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(8);
            guard.AddComponentParameter(9, "Title", (string)L["PracticeSettings"]);
            guard.AddComponentParameter(10, "Subtitle", (string)L["SettingsSubtitle"]);
            guard.AddAttribute(11, "ChildContent", (RenderFragment)(shell =>
            {
                // While loading, only the progress bar renders, and the return skips the form and
                // the invite card until the finally block clears the flag.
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
                shell.AddAttribute(17, "data-testid", "practice-settings-form");
                shell.OpenComponent<OrgSettingsForm>(18);
                // The form receives the nullable id unchanged, so a missing org reaches it as
                // null.
                shell.AddComponentParameter(19, "OrgId", _orgId);
                shell.CloseComponent();
                shell.CloseElement();

                shell.OpenElement(21, "div");
                shell.AddAttribute(22, "class", "mt-4");
                shell.OpenComponent<InviteLinkCard>(23);
                // The invite card gets a plain Guid instead, with Guid.Empty as the fallback when
                // no org id was loaded.
                shell.AddComponentParameter(24, "OrganizationId", _orgId ?? Guid.Empty);
                shell.CloseComponent();
                shell.CloseElement();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        try
        {
            var stats = await Api.GetPracticeStatsAsync();
            // The null-conditional means a null stats response leaves _orgId null instead of
            // throwing.
            _orgId = stats?.OrganizationId;
            Logger.LogInformation(
                "Practice.Settings.Load succeeded for org {OrgId}, hasOrg={HasOrg}",
                _orgId, _orgId.HasValue);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Practice.Settings.Load failed");
            // Rethrows after logging, so the failure is not swallowed here, unlike the therapists
            // page.
            throw;
        }
        finally
        {
            // Runs on both success and failure, so the flag is cleared whether the call returned
            // or threw.
            _loading = false;
        }
    }
}
