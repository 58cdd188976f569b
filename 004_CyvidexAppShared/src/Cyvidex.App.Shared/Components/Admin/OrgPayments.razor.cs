/*
 * Code-behind for an organization payments admin component that loads the organization's connect
 * status from the API whenever the OrgId parameter changes, and starts onboarding by sending the
 * browser to a URL the API returns.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Admin;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Admin;

public partial class OrgPayments
{
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Admin.OrgPayments> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter] public Guid OrgId { get; set; }

    private OrgConnectStatusDto? _status;
    /// <summary>
    /// Holds the OrgId whose status was last fetched. It starts as Guid.Empty, so an OrgId of
    /// Guid.Empty never triggers a fetch.
    /// </summary>
    private Guid _loaded;

    protected override async Task OnParametersSetAsync()
    {
        // Refetches only when the id changes, not on every parameter update.
        if (OrgId != _loaded)
        {
            _loaded = OrgId;
            _status = await Api.GetOrgConnectStatusAsync(OrgId);
        }
    }

    private async Task StartAsync()
    {
        var url = await Api.StartOrgConnectOnboardingAsync(OrgId);
        // A null URL means onboarding can't start, so the user gets an info message instead.
        if (url is null)
        {
            Snackbar.Add(L["Unavailable"].Value, Severity.Info);
        }
        else
        {
            // forceLoad skips Blazor's client-side routing and does a full page load.
            Nav.NavigateTo(url, forceLoad: true);
        }
    }
}
