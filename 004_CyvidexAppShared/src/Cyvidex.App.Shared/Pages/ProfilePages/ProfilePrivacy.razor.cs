/*
 * Maps /profile/privacy to this page and injects the common-string localizer, with no state or
 * logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages.ProfilePages;

[Route("/profile/privacy")]
public partial class ProfilePrivacy
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
}
