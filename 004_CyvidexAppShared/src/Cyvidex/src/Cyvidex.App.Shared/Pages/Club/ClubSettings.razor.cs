using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Club;

public partial class ClubSettings
{
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private bool _loading = true;
    private Guid? _orgId;

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        var stats = await Api.GetClubStatsAsync();
        _orgId = stats?.OrganizationId;
        _loading = false;
    }
}
