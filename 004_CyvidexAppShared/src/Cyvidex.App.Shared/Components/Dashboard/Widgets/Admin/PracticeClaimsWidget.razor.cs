/*
 * Loads practice statistics for the cascaded dashboard scope's organization once, on first
 * initialization, then logs a debug entry. A null org id is passed through to the API as is.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public partial class PracticeClaimsWidget : ComponentBase
{
    [Inject] private ILogger<PracticeClaimsWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    private PracticeStatsDto? _stats;

    protected override async Task OnInitializedAsync()
    {
        // Any exception leaves _stats null.
        try { _stats = await Api.GetPracticeStatsAsync(Scope?.OrgId); } catch { }
        Logger.LogDebug("Dashboard.Widget.PracticeClaims org={Org}", Scope?.OrgId);
    }
}
