/*
 * Shows the active organization location as an app-bar button that opens a switcher dialog when
 * clicked. It caches the user's locations and picks the active one by GymState.ActiveGymId,
 * falling back to the first location. An active-gym change only recomputes from the cache. An
 * authentication change reloads the user with a refresh before recomputing. Both handlers run
 * through InvokeAsync and are unsubscribed on Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public class ContextControl : ComponentBase, IDisposable
{
    [Inject]
    private ILogger<ContextControl> Logger { get; set; } = default!;

    [Inject]
    private IDialogService Dialog { get; set; } = default!;

    [Inject]
    private Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider AuthState { get; set; } = default!;

    [Inject]
    private IActiveGymState GymState { get; set; } = default!;

    [Inject]
    private IMeProvider Me { get; set; } = default!;

    /// <summary>
    /// Never null: a failed or empty load leaves an empty array, and with no locations no button is
    /// rendered.
    /// </summary>
    private IReadOnlyList<OrgLocationDto> _locations = Array.Empty<OrgLocationDto>();
    private OrgLocationDto? _active;
    private bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (_active is { } active)
        {
            __builder.OpenComponent<MudButton>(0);
            __builder.AddComponentParameter(1, "Variant", Variant.Text);
            __builder.AddComponentParameter(2, "Color", Color.Inherit);
            __builder.AddComponentParameter(3, "StartIcon", ContextKinds.Icon(active.Kind));
            __builder.AddComponentParameter(4, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16.59 8.59L12 13.17 7.41 8.59 6 10l6 6 6-6z\"/>");
            // The click opens ContextSwitcherPanel as a dialog. This component does not await the
            // dialog's result.
            __builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSwitcherAsync));
            __builder.AddComponentParameter(6, "data-testid", "active-org-picker");
            __builder.AddComponentParameter(7, "Class", "context-control");
            __builder.AddAttribute(8, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(9, "span");
                contentBuilder.AddAttribute(10, "class", "context-name");
                contentBuilder.AddContent(11, active.Name);
                contentBuilder.CloseElement();
            }));
            __builder.CloseComponent();
        }

        // The style block is emitted whether or not the button is shown. It truncates long names
        // with an ellipsis at 40% of the viewport width.
        __builder.AddMarkupContent(12,
            "<style>\r\n" +
            "    /* The overflow invariant. min-width:0 is load-bearing: without it a flex\r\n" +
            "       child refuses to shrink below its content and overflows the app bar —\r\n" +
            "       the exact 2026 failure that pushed the profile button off-screen. */\r\n" +
            "    .context-control .context-name {\r\n" +
            "        display: inline-block;\r\n" +
            "        max-width: 40vw;\r\n" +
            "        overflow: hidden;\r\n" +
            "        text-overflow: ellipsis;\r\n" +
            "        white-space: nowrap;\r\n" +
            "        min-width: 0;\r\n" +
            "        vertical-align: middle;\r\n" +
            "    }\r\n" +
            "</style>");
    }

    protected override async Task OnInitializedAsync()
    {
        // Both subscriptions are made before the await, so events raised during the initial load
        // are not missed.
        AuthState.AuthenticationStateChanged += OnAuthenticationStateChanged;
        GymState.Changed += OnChanged;

        await LoadAsync().ConfigureAwait(false);
        Recompute();
    }

    private async Task LoadAsync(bool refresh = false)
    {
        try
        {
            // RefreshAsync is used only on authentication changes. The initial load uses
            // GetMeAsync.
            var me = await (refresh ? Me.RefreshAsync() : Me.GetMeAsync()).ConfigureAwait(false);
            _locations = me?.Locations ?? Array.Empty<OrgLocationDto>();
        }
        catch
        {
            // Any failure, including a null user, ends in an empty list and therefore no button.
            _locations = Array.Empty<OrgLocationDto>();
        }
    }

    private void Recompute()
    {
        // If ActiveGymId is not in the list, the first location is shown. If the list is empty,
        // _active becomes null.
        _active = _locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId) ?? _locations.FirstOrDefault();
    }

    /// <summary>
    /// The dialog has no title, is extra-small and full-width, and closes with the Escape key.
    /// </summary>
    private Task OpenSwitcherAsync() => Dialog.ShowAsync<ContextSwitcherPanel>((string?)null, new DialogOptions
    {
        MaxWidth = MaxWidth.ExtraSmall,
        FullWidth = true,
        CloseOnEscapeKey = true
    });

    /// <summary>
    /// Recomputes from the cached list without reloading the user.
    /// </summary>
    private void OnChanged() => RenderTaskObservationExtensions.ObserveRenderTask(
        InvokeAsync(() => { Recompute(); StateHasChanged(); }), Logger, "ContextControl.OnChanged");

    private void OnAuthenticationStateChanged(Task<Microsoft.AspNetCore.Components.Authorization.AuthenticationState> stateTask)
    {
        // _disposed is checked before queueing, when the queued work starts, and again after the
        // reload, because disposal can happen at any of these points.
        if (_disposed) return;
        RenderTaskObservationExtensions.ObserveRenderTask(InvokeAsync(async () =>
        {
            if (_disposed) return;
            try
            {
                // ConfigureAwait(true) keeps execution on the renderer's context, so Recompute and
                // StateHasChanged run there after the await.
                await LoadAsync(refresh: true).ConfigureAwait(true);
                if (_disposed) return;
                Recompute();
                StateHasChanged();
            }
            catch (ObjectDisposedException)
            {
                // Disposed while we awaited; nothing to update.
            }
        }), Logger, "ContextControl.OnAuthenticationStateChanged");
    }

    public void Dispose()
    {
        // The flag is set first so work that is already queued or awaiting sees it and stops.
        _disposed = true;
        AuthState.AuthenticationStateChanged -= OnAuthenticationStateChanged;
        GymState.Changed -= OnChanged;
    }
}
