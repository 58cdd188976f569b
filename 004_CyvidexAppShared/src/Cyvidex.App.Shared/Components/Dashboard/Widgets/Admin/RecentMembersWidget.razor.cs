/*
 * Loads organization statistics for the dashboard scope on first initialization and offers a
 * helper that turns a member's last-active time into a short relative label. Without an org id, no
 * request is made and _stats stays null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public partial class RecentMembersWidget : ComponentBase
{
    [Inject] private ILogger<RecentMembersWidget> Logger { get; set; } = default!;
    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;
    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    private OrgStatsDto? _stats;

    private static string ActiveLabel(DateTimeOffset lastActive)
    {
        // Casting truncates toward zero, so 36 hours ago gives 1, and any future time gives 0 or
        // less, which reads as today.
        var days = (int)(DateTimeOffset.UtcNow - lastActive).TotalDays;
        return days <= 0 ? "active today" : days == 1 ? "active 1d ago" : $"active {days}d ago";
    }

    protected override async Task OnInitializedAsync()
    {
        if (Scope?.OrgId is Guid orgId)
        {
            try { _stats = await Api.GetOrgStatsAsync(orgId); } catch { }
        }
        Logger.LogDebug("Dashboard.Widget.RecentMembers org={Org}", Scope?.OrgId);
    }
}
