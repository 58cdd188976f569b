using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Pages.My;

// "My club events" is no longer a separate screen — it's the events tab of Events & Training, which reads
// ?tab= from the URL.
[Route("/my/club-events")]
public class ClubEvents : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;

    /// <summary>
    /// replace: true keeps /my/club-events out of history, so Back skips this redirect instead of
    /// landing on it again.
    /// </summary>
    protected override void OnInitialized() => Nav.NavigateTo("/events?tab=events", replace: true);
}
