/*
 * Renders a full-width text button that links to /switch-location and shows the active location's
 * name, but only when the signed-in user's list of locations is not empty. On initialization it
 * subscribes to authentication and active-gym change events, then loads the locations from the
 * current-user provider. A gym change only triggers a re-render, while an authentication change
 * forces a refreshed reload and then re-renders. Dispose sets a flag and unsubscribes, and that
 * flag is checked before and after the asynchronous reload so a disposed component is not
 * re-rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public class ActiveLocationButton : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Nothing is rendered while the list is empty, which covers the time before the first load
        // finishes and any load that failed.
        if (_locations.Count > 0)
        {
            __builder.OpenComponent<MudBlazor.MudButton>(0);
            __builder.AddComponentParameter(1, "Href", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("/switch-location"));
            __builder.AddComponentParameter(2, "StartIcon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>"));
            __builder.AddComponentParameter(3, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Inherit));
            __builder.AddComponentParameter(4, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Text));
            __builder.AddComponentParameter(5, "FullWidth", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddComponentParameter(6, "Class", (object)"justify-start");
            __builder.AddComponentParameter(7, "data-testid", (object)"active-org-picker");
            __builder.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenElement(9, "span");
                __builder2.AddAttribute(10, "class", "active-location-name");
                __builder2.AddAttribute(11, "style", "display:block; min-width:0; overflow:hidden; white-space:nowrap; text-overflow:ellipsis;");
                __builder2.AddContent(12, ActiveLocationName);
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
    }
    /// <summary>
    /// Picks the location whose Id equals the active gym id; with no match, such as when no gym is
    /// active, it falls back to the localized "ActiveLocation" text.
    /// </summary>
    string ActiveLocationName => _locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId)?.Name ?? L["ActiveLocation"].Value;

    [Microsoft.AspNetCore.Components.Inject]
    private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Components.LocationSwitcher> L { get; set; } = null!;

    [Microsoft.AspNetCore.Components.Inject]
    private Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider AuthState { get; set; } = null!;

    private bool _disposed;

    [Inject] private IActiveGymState GymState { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;

    private List<OrgLocationDto> _locations = [];

    protected override async Task OnInitializedAsync()
    {
        // Both handlers are removed again in Dispose, so these subscriptions must stay paired with
        // those removals.
        AuthState.AuthenticationStateChanged += OnAuthenticationStateChanged;
        GymState.Changed += OnStateChanged;
        await LoadAsync().ConfigureAwait(false);
    }

    private async Task LoadAsync(bool refresh = false)
    {
        try
        {
            // A refresh calls RefreshAsync instead of GetMeAsync; a null result or null Locations
            // yields an empty list.
            var me = await (refresh ? Me.RefreshAsync() : Me.GetMeAsync()).ConfigureAwait(false);
            _locations = me?.Locations?.ToList() ?? [];
        }
        catch { }
    }

    private void OnStateChanged()
    {
        // The event can arrive outside the renderer's context, so the re-render is marshalled
        // through InvokeAsync and its task is discarded.
        _ = InvokeAsync(StateHasChanged);
    }

    private void OnAuthenticationStateChanged(Task<AuthenticationState> stateTask)
    {
        if (_disposed)
            return;

        // Dispose may run while this work is queued or while the reload is awaited, so disposal is
        // checked again at each step.
        _ = InvokeAsync(async () =>
        {
            if (_disposed)
                return;

            try
            {
                // ConfigureAwait(true) keeps the continuation on the renderer's context, where
                // StateHasChanged must be called.
                await LoadAsync(refresh: true).ConfigureAwait(true);

                if (_disposed)
                    return;

                StateHasChanged();
            }
            catch (ObjectDisposedException)
            {
            }
        });
    }

    public void Dispose()
    {
        // The flag is set first so that callbacks already queued see it and skip rendering.
        _disposed = true;
        GymState.Changed -= OnStateChanged;
        AuthState.AuthenticationStateChanged -= OnAuthenticationStateChanged;
    }
}
