/*
 * Shows the active gym's recent members in a grid that can be narrowed by role. Startup builds the
 * filter list, subscribes to gym changes and loads data, and each later gym change reloads and
 * re-renders. Filtering runs over the loaded list on every read, so switching filters sends no
 * request. Disposal detaches the event handler.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Admin;

public partial class Members : IDisposable
{
    [Inject] IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] IStringLocalizer<Resources.Pages.Admin.Members> L { get; set; } = default!;
    [Inject] NavigationManager Nav { get; set; } = default!;
    [Inject] IActiveGymState ActiveGym { get; set; } = default!;
    [Inject] ICyvidexApiClient Api { get; set; } = default!;

    private List<RecentMemberDto> _members = [];
    private bool _loading = true;
    private string _activeFilter = "all";
    private List<(string Key, string Label)> _filters = [];

    /// <summary>
    /// Roles are tested as flags, so a member holding both roles appears under both filters, and
    /// any unknown key shows everyone.
    /// </summary>
    private IEnumerable<RecentMemberDto> FilteredMembers => _activeFilter switch
    {
        "trainer" => _members.Where(m => m.RoleInOrg.HasFlag(Domain.Enums.OrgRole.Trainer)),
        "manager" => _members.Where(m => m.RoleInOrg.HasFlag(Domain.Enums.OrgRole.Administrator)),
        _ => _members
    };

    protected override async Task OnInitializedAsync()
    {
        _filters =
        [
            ("all", CL["FilterAll"].Value),
            ("trainer", CL["Trainers"].Value),
            ("manager", "Manager")
        ];

        ActiveGym.Changed += OnActiveGymChanged;
        await LoadAsync();
    }

    private async void OnActiveGymChanged()
    {
        await LoadAsync();
        // The event may fire outside the renderer's context, so the re-render goes through
        // InvokeAsync.
        await InvokeAsync(StateHasChanged);
    }

    private async Task LoadAsync()
    {
        _loading = true;
        var stats = await Api.GetAdminStatsAsync(ActiveGym.ActiveGymId);
        // A null response gives an empty list instead of keeping the previous gym's members.
        _members = stats?.RecentMembers.ToList() ?? [];
        _loading = false;
    }

    private void SetFilter(string key) => _activeFilter = key;

    private void OnRowClick(DataGridRowClickEventArgs<RecentMemberDto> args)
    {
        Nav.NavigateTo($"/admin/members/{args.Item.UserId}");
    }

    /// <summary>
    /// Only exact values match here, so a role that combines both flags gets the default colour.
    /// </summary>
    private static Color RoleColor(Domain.Enums.OrgRole role) => role switch
    {
        Domain.Enums.OrgRole.Trainer => Color.Primary,
        Domain.Enums.OrgRole.Administrator => Color.Secondary,
        _ => Color.Default
    };

    public void Dispose() => ActiveGym.Changed -= OnActiveGymChanged;
}
