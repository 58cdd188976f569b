using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Subscription + payment surface for gym managers. Wraps
/// <see cref="Cyvidex.App.Shared.Components.Admin.OrgBilling"/> with the gym-route
/// ActiveOrgScope so the page picks up the current org from
/// <see cref="Cyvidex.App.Shared.Services.IActiveGymState"/>.
/// </summary>
[Route("/gym/subscription")]
public partial class GymBillingPage : ComponentBase
{
}
