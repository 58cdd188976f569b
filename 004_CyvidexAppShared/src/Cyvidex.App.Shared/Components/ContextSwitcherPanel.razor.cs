/*
 * Shows a dense list for choosing the active location, or none, and navigates to match the choice.
 * On initialization it loads the user's locations through IMeProvider and subscribes to the shared
 * IActiveGymState so that any change re-renders the list; Dispose removes that handler. The list
 * starts with a no-organisation entry, then one subheader and its entries for each kind in
 * ContextKinds.Ordered, and marks the entry that matches ActiveGymId. A click stores the new
 * active state first, then works out a destination from the current route and the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public class ContextSwitcherPanel : ComponentBase, IDisposable
{
    [Inject] private ILogger<ContextSwitcherPanel> Logger { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IActiveGymState GymState { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

    /// <summary>
    /// Starts empty, so a render before OnInitializedAsync finishes, or after loading fails, shows
    /// the disabled NoLocations entry.
    /// </summary>
    private IReadOnlyList<OrgLocationDto> _locations = Array.Empty<OrgLocationDto>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudList<string>>(0);
        builder.AddComponentParameter(1, "Class", "context-switcher");
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudListItem<string>>(4);
            content.AddComponentParameter(5, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zM4 12c0-4.42 3.58-8 8-8 1.85 0 3.55.63 4.9 1.69L5.69 16.9C4.63 15.55 4 13.85 4 12zm8 8c-1.85 0-3.55-.63-4.9-1.69L18.31 7.1C19.37 8.45 20 10.15 20 12c0 4.42-3.58 8-8 8z\"/>");
            content.AddComponentParameter(6, "data-testid", "context-switch-no-org");
            content.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNoOrgAsync));
            content.AddAttribute(8, "ChildContent", (RenderFragment)(item =>
            {
                item.AddContent(9, CL["NoOrganisationOption"]);
                // A null ActiveGymId means no location is selected, so the marker goes on this
                // entry instead of on a location.
                if (!GymState.ActiveGymId.HasValue)
                {
                    item.OpenComponent<MudIcon>(10);
                    item.AddComponentParameter(11, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>");
                    item.AddComponentParameter(12, "Size", Size.Small);
                    item.AddComponentParameter(13, "Class", "ml-2");
                    item.CloseComponent();
                }
            }));
            content.CloseComponent();

            content.OpenComponent<MudDivider>(15);
            content.AddComponentParameter(16, "Class", "my-1");
            content.CloseComponent();

            // This return leaves only the ChildContent fragment; the outer builder still closes
            // the MudList afterwards.
            if (_locations.Count == 0)
            {
                content.OpenComponent<MudListItem<string>>(17);
                content.AddComponentParameter(18, "Disabled", true);
                content.AddAttribute(19, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddContent(20, CL["NoLocations"]);
                }));
                content.CloseComponent();
                return;
            }

            // Only kinds listed in ContextKinds.Ordered are visited, so a location whose Kind is
            // missing from that list is never shown, and groups follow that list's order.
            foreach (var kind in ContextKinds.Ordered)
            {
                var group = _locations.Where(l => l.Kind == kind).ToList();
                // Skipping empty groups keeps a subheader from appearing with no entries under it.
                if (group.Count == 0)
                {
                    continue;
                }

                content.OpenComponent<MudListSubheader>(21);
                content.AddAttribute(22, "ChildContent", (RenderFragment)(header =>
                {
                    header.AddContent(23, CL[ContextKinds.LabelKey(kind)]);
                }));
                content.CloseComponent();

                foreach (var location in group)
                {
                    var isActive = GymState.ActiveGymId == location.Id;
                    content.OpenComponent<MudListItem<string>>(24);
                    content.AddComponentParameter(25, "Icon", ContextKinds.Icon(location.Kind));
                    content.AddComponentParameter(26, "data-testid", $"context-switch-{location.Kind.ToString().ToLowerInvariant()}-{location.Id}");
                    // Each loop pass declares a fresh location variable, so every entry's callback
                    // selects its own location rather than the last one.
                    content.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(location)));
                    content.AddAttribute(28, "ChildContent", (RenderFragment)(item =>
                    {
                        item.AddContent(29, location.Name);
                        if (isActive)
                        {
                            item.OpenComponent<MudIcon>(30);
                            item.AddComponentParameter(31, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>");
                            item.AddComponentParameter(32, "Size", Size.Small);
                            item.AddComponentParameter(33, "Class", "ml-2");
                            item.CloseComponent();
                        }
                    }));
                    content.CloseComponent();
                }
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Any exception from loading is swallowed below, and the Changed subscription happens
            // either way.
            var me = await Me.GetMeAsync(CancellationToken.None).ConfigureAwait(false);
            // A null result and a null Locations list both fall back to an empty list.
            _locations = me?.Locations ?? Array.Empty<OrgLocationDto>();
        }
        catch (Exception)
        {
            // Keep the empty list.
        }

        // Re-render when the active selection changes so the check mark follows it.
        GymState.Changed += OnChanged;
    }

    private async Task SelectAsync(OrgLocationDto target)
    {
        await GymState.SetAsync(target.Id, CancellationToken.None).ConfigureAwait(false);
        // User data is fetched again here for the roles; when it is null, UserRole.None is used.
        var me = await Me.GetMeAsync(CancellationToken.None).ConfigureAwait(false);
        // The current base-relative path is resolved to a route tier and mapped to a nav mode, or
        // to the mode's default value when FromTier gives none. NavModes.Fallback weighs that mode
        // against the modes available for the target and the roles, and Destination turns the
        // result and the target's kind into a path.
        var current = NavModes.Fallback(
            NavModes.FromTier(RouteContext.Resolve(Nav.ToBaseRelativePath(Nav.Uri)).Tier).GetValueOrDefault(),
            NavModes.Available(target, me?.User.Roles ?? Cyvidex.Domain.Enums.UserRole.None));
        Nav.NavigateTo(NavModes.Destination(current, target.Kind), forceLoad: false);
    }

    private async Task SelectNoOrgAsync()
    {
        // Passing null clears the active location before the user is sent to the root path.
        await GymState.SetAsync(null, CancellationToken.None).ConfigureAwait(false);
        Nav.NavigateTo("/", forceLoad: false);
    }

    /// <summary>
    /// Changed may be raised outside the renderer's context, so StateHasChanged is dispatched
    /// through InvokeAsync. The returned task goes to ObserveRenderTask with the logger and a label
    /// instead of being awaited.
    /// </summary>
    private void OnChanged() => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, $"{nameof(ContextSwitcherPanel)}.{nameof(OnChanged)}");

    /// <summary>
    /// Detaches the handler so the active-gym state no longer calls back into this component after
    /// it is disposed.
    /// </summary>
    public void Dispose() => GymState.Changed -= OnChanged;
}
