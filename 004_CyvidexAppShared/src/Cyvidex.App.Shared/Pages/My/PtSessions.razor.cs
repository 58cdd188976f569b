/*
 * On initialization, redirects /my/pt-sessions to the sessions page with tab=sessions, replacing
 * the history entry and without a full reload.
 */
namespace Cyvidex.App.Shared.Pages.My
{
    [Microsoft.AspNetCore.Components.Route("/my/pt-sessions")]
    public class PtSessions : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.AspNetCore.Components.NavigationManager Nav { get; set; }
        protected override void OnInitialized() =>
            Nav.NavigateTo("/sessions?tab=sessions", forceLoad: false, replace: true);
    }
}
#pragma warning restore 1591
