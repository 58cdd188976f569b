/*
 * Supplies the injected API client ClubSettings uses to load stats.
 */
using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Club;

public partial class ClubSettings
{
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
}
