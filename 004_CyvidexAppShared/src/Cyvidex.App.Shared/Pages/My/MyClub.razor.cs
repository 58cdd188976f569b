using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Pages.My;

// "My club" is now a tab of Events & Training, which picks the tab from ?tab=myclub.
[Route("/my/club")]
public class MyClub : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;

    /// <summary>
    /// replace: true keeps /my/club out of history, so Back doesn't bounce through this redirect.
    /// </summary>
    protected override void OnInitialized() => Nav.NavigateTo("/events?tab=myclub", replace: true);
}
