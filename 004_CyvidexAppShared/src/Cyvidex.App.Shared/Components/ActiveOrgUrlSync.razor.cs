using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Keeps the active gym honest against the URL. When the current route belongs to an organization
/// kind that differs from the active gym's kind, the active gym is switched to the only location of that
/// kind, or the user is asked to pick one when there are several.
/// </summary>
public partial class ActiveOrgUrlSync : ComponentBase, IDisposable
{
    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;

    private List<OrgLocationDto> _locations = new();

    // More than one location of the URL's kind → ask, never guess silently.
    private List<OrgLocationDto>? _pendingChoices;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_pendingChoices is { Count: > 0 })
        {
            builder.OpenComponent<OrgKindMismatchPicker>(0);
            builder.AddComponentParameter(1, "Choices", (IReadOnlyList<OrgLocationDto>)_pendingChoices);
            builder.AddComponentParameter(2, "OnChosen", EventCallback.Factory.Create<OrgLocationDto>(this, ChooseAsync));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Already-cached me + his locations.
            var me = await Me.GetMeAsync().ConfigureAwait(false);
            _locations = (me?.Locations ?? []).ToList();

            // Await completion so the in-shell sync (subscribed after) reacts to a gym already resolved
            // from the URL on entry.
            await GymState.InitializeAsync(_locations.Select(l => l.Id).ToList()).ConfigureAwait(false);
        }
        catch
        {
            // Sync stays best-effort: a hiccup resolving gyms/location must never blank the app.
        }

        // Subscribed only after initialization, whether or not it failed. If GetMeAsync threw,
        // _locations stays empty and every sync returns early at the ofKind check.
        Nav.LocationChanged += OnLocationChanged;
        await SyncToRouteAsync(Nav.Uri).ConfigureAwait(false);
    }

    /// <summary>
    /// async void because it is an event handler. The catch keeps exceptions inside, since nothing
    /// can await this method to observe them.
    /// </summary>
    private async void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        try { await SyncToRouteAsync(e.Location).ConfigureAwait(false); }
        catch
        {
            // Best-effort, as on entry: an unexpected failure must never blank the app.
        }
    }

    private async Task SyncToRouteAsync(string uri)
    {
        // Captured before clearing so the finally can tell whether a picker was showing and must
        // now be taken down.
        var hadChoices = _pendingChoices is not null;
        _pendingChoices = null; // any choice offer belonged to a previous destination

        try
        {
            string relative;
            try { relative = Nav.ToBaseRelativePath(uri); }
            catch { return; } // location outside base URL — nothing to sync against

            var ctx = RouteContext.Resolve(relative);
            if (ctx.Kind is not { } kind) return; // gym-neutral destination — the gym state leads

            // Null when no gym is active or the active one is not in _locations. A null Kind never
            // equals kind, so both cases fall through to a switch.
            var match = _locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId);
            if (match?.Kind == kind) return; // consistent already

            var ofKind = _locations.Where(l => l.Kind == kind).ToList();
            if (ofKind.Count is 0) return; // can't activate a gym of that kind (yet)

            if (ofKind.Count == 1)
            {
                await GymState.SetAsync(ofKind[0].Id).ConfigureAwait(false);
                Snackbar.Add(L["SwitchedToLocation", ofKind[0].Name], Severity.Info);
            }
            else
            {
                // Ambiguous — let him pick rather than guessing which location he meant.
                _pendingChoices = ofKind;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        finally
        {
            // A previous choice offer was dropped and no new one replaced it — take it off screen.
            if (hadChoices && _pendingChoices is null)
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The offer is cleared before the awaited switch so any render during SetAsync no longer shows
    /// the picker.
    /// </summary>
    private async Task ChooseAsync(OrgLocationDto choice)
    {
        _pendingChoices = null;
        await GymState.SetAsync(choice.Id).ConfigureAwait(false);
        Snackbar.Add(L["SwitchedToLocation", choice.Name], Severity.Info);
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }

    public void Dispose() => Nav.LocationChanged -= OnLocationChanged;
}
