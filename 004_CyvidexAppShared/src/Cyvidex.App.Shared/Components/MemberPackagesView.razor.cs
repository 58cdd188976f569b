/*
 * Code-behind for a component that shows an organization's member packages in a paged grid and
 * lets the user assign or cancel them. Packages and members load once to fill the pickers, while
 * the grid fetches pages on demand and is refreshed after each change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public partial class MemberPackagesView : ComponentBase
{
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    private CyvidexDataGrid<MemberPackageDto>? _grid;
    private List<MembershipPackageDto> _packages = new();
    private List<AppointmentMemberDto> _members = new();
    private Guid? _assignUserId;
    private Guid? _assignPackageId;
    private bool _busy;
    private string? _error;

    protected override async Task OnInitializedAsync()
    {
        var pk = await Api.GetMembershipPackagesAsync(OrgId);
        _packages = pk.ToList();
        var mem = await Api.GetAppointmentMembersAsync(OrgId);
        _members = mem.ToList();
    }

    private Task<PagedResult<MemberPackageDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
        => Api.GetMemberPackagesPagedAsync(OrgId, request, null, ct);

    private async Task AssignAsync()
    {
        // The finally block resets _busy, so the validation early returns below also clear it.
        _busy = true; _error = null;
        try
        {
            if (_assignUserId is not { } uid) { _error = "Pick a member."; return; }
            if (_assignPackageId is not { } packageId) { _error = "Pick a package."; return; }
            var row = await Api.AssignMemberPackageAsync(OrgId, new AssignMemberPackageDto(uid, packageId));
            // A null result counts as a refused assignment, and the selections stay filled so the
            // user can adjust them.
            if (row is null) { _error = "Could not assign (member may already have an active package)."; return; }
            _assignUserId = null; _assignPackageId = null;
            if (_grid is not null) await _grid.RefreshAsync();
        }
        finally { _busy = false; }
    }

    private async Task CancelAsync(Guid memberPackageId)
    {
        await Api.CancelMemberPackageAsync(OrgId, memberPackageId);
        // The cancel call's outcome isn't inspected, so the grid reloads from the server either
        // way.
        if (_grid is not null) await _grid.RefreshAsync();
    }
}
