/*
 * Shows a paged audit log for the active gym, where the grid asks LoadPageAsync for each page and
 * that method reads the current gym id and _activeDays at call time. When the active gym changes,
 * the subscribed handler refreshes the grid and re-renders. Dispose removes the subscription taken
 * in OnInitialized.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Audit Log for gym managers — paginated, last 7/30/90 days.
/// </summary>
[Route("/gym/audit-log")]
public partial class GymAuditLog : IDisposable
{
    private CyvidexDataGrid<AuditLogEntryDto>? _grid;
    private int _activeDays = 30;

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Gym.GymAuditLog> L { get; set; } = null!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private ILogger<GymAuditLog> Logger { get; set; } = null!;

    protected override void OnInitialized()
    {
        ActiveGym.Changed += OnActiveGymChanged;
    }

    /// <summary>
    /// Any exception is caught and logged here, because an async void handler has no caller that
    /// could observe it.
    /// </summary>
    private async void OnActiveGymChanged()
    {
        try
        {
            if (_grid is not null)
            {
                await _grid.RefreshAsync();
            }

            await InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Gym.AuditLog: refresh-on-org-change failed; kept last-good");
        }
    }

    private void SetDays(int days)
    {
        // The new window is used on the next page load, since LoadPageAsync reads _activeDays on
        // each call.
        _activeDays = days;
    }

    private Task<PagedResult<AuditLogEntryDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
    {
        return Api.GetAuditLogPagedAsync(request, ActiveGym.ActiveGymId, _activeDays, ct);
    }

    public void Dispose()
    {
        ActiveGym.Changed -= OnActiveGymChanged;
    }
}
