/*
 * Backs a Blazor page that shows audit log entries in a paged grid, filtered by an optional gym
 * and a day window; gyms load once at startup and each page load sends the current filters to the
 * API.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Platform;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Platform;

public partial class PlatformAuditLog
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.Platform.PlatformAuditLog> L { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private CyvidexDataGrid<AuditLogEntryDto>? _grid;
    private List<GymDto> _gyms = [];
    private Guid? _selectedGymId = null;
    private int _activeDays = 30;

    protected override async Task OnInitializedAsync()
    {
        var gyms = await Api.GetGymsAsync();
        _gyms = gyms.ToList();
    }

    /// <summary>
    /// Only stores the value; the grid shows it after its next load, such as through RefreshAsync.
    /// </summary>
    private void SetDays(int days)
    {
        _activeDays = days;
    }

    /// <summary>
    /// Returns a completed task until the grid reference is set.
    /// </summary>
    private Task RefreshAsync() => _grid?.RefreshAsync() ?? Task.CompletedTask;

    private Task<PagedResult<AuditLogEntryDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
        => Api.GetAuditLogPagedAsync(request, _selectedGymId, _activeDays, ct);
}
