using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Gym Admin Dashboard. Customisable layout, edited at <c>/gym/dashboard/edit</c>.
/// </summary>
[Route("/gym")]
public partial class GymDashboard : ComponentBase
{
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = null!;
    /// <summary>
    /// Nothing subscribes to Changed here, so no Dispose is needed to unhook it.
    /// </summary>
    [Inject] private IActiveGymState ActiveGym { get; set; } = null!;
}
