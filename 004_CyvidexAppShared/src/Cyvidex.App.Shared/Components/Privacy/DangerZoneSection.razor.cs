/*
 * Draws a red-bordered card that shows one of two states, chosen only by whether _pending is null:
 * an offer to start account deletion, or the scheduled deletion date with a way to undo it.
 * OnInitializedAsync subscribes to the shared deletion state before initializing it, then copies
 * its Pending value; later changes arrive through OnStateChanged. OpenDialog and CancelDeletion
 * both set _working so the visible button is disabled while their call runs, and both write their
 * result into the shared state as well as into _pending. Dispose removes the handler that
 * initialization added.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos.Privacy;

namespace Cyvidex.App.Shared.Components.Privacy;

/// <summary>
/// Profile "Danger zone" card for the privacy-gated
/// <c>AccountDeletionRequest</c>. Idle: shows the explanatory copy +
/// "Delete my account" button which opens <see cref="AccountDeletionDialog"/>.
/// Pending (<see cref="IAccountDeletionState"/> has a non-null
/// <c>Pending</c>): renders the scheduled date and a "Cancel deletion"
/// button that hits the cancel endpoint. State flows in via the
/// deletion state service's <c>Changed</c> event, so the component
/// updates whenever a status update is pushed through the state service.
/// </summary>
public class DangerZoneSection : ComponentBase, IDisposable
{
    [Inject] private ILogger<DangerZoneSection> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Privacy.DangerZoneSection> L { get; set; } = default!;
    [Inject] private IAccountDeletionState State { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Local copy of the shared pending request; null selects the idle branch of the render tree,
    /// and any non-null value selects the pending branch.
    /// </summary>
    private AccountDeletionRequestDto? _pending;
    /// <summary>
    /// True while the dialog flow or the cancel call is running; bound to the Disabled parameter of
    /// whichever button is currently rendered.
    /// </summary>
    private bool _working;

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer's diff can match frames across renders;
    /// the idle branch uses 11–24 and the pending branch 25–39, so the two branches never share
    /// numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-6 mb-4");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border: 1px solid var(--mud-palette-error); border-radius: 12px;");
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudText>(5);
            card.AddComponentParameter(6, "Typo", Typo.h6);
            card.AddComponentParameter(7, "Color", Color.Error);
            card.AddComponentParameter(8, "Class", "mb-2");
            card.AddComponentParameter(9, "ChildContent", (RenderFragment)(title => title.AddContent(10, L["Title"].Value)));
            card.CloseComponent();

            // Copied into a local because the alert fragment below runs later, and it must read
            // the same instance that the null test saw.
            var pending = _pending;
            if (pending is null)
            {
                card.OpenComponent<MudText>(11);
                card.AddComponentParameter(12, "Class", "mud-text-secondary mb-4");
                card.AddComponentParameter(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, L["Description"].Value)));
                card.CloseComponent();

                card.OpenComponent<MudButton>(16);
                card.AddComponentParameter(17, "Color", Color.Error);
                card.AddComponentParameter(18, "Variant", Variant.Outlined);
                card.AddComponentParameter(19, "Disabled", _working);
                card.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDialog));
                card.AddComponentParameter(21, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zm2.46-7.12l1.41-1.41L12 12.59l2.12-2.12 1.41 1.41L13.41 14l2.12 2.12-1.41 1.41L12 15.41l-2.12 2.12-1.41-1.41L10.59 14l-2.13-2.12zM15.5 4l-1-1h-5l-1 1H5v2h14V4z\"/>");
                card.AddComponentParameter(22, "data-testid", "account-deletion-delete");
                card.AddComponentParameter(23, "ChildContent", (RenderFragment)(label => label.AddContent(24, L["Delete"].Value)));
                card.CloseComponent();
                // Returning here ends the card content, so the delete button is never rendered
                // together with the pending alert and cancel button.
                return;
            }

            card.OpenComponent<MudAlert>(25);
            card.AddComponentParameter(26, "Severity", Severity.Warning);
            card.AddComponentParameter(27, "Class", "mb-4");
            card.AddComponentParameter(28, "ChildContent", (RenderFragment)(alert =>
            {
                // The time is converted to local time before formatting, so the shown day depends
                // on the viewer's time zone; the date string fills the argument of the localized
                // ScheduledFor text.
                var scheduledFor = pending.ScheduledFor.ToLocalTime().ToString("yyyy-MM-dd");
                alert.AddContent(29, L["ScheduledFor", scheduledFor].Value);
            }));
            card.CloseComponent();

            card.OpenComponent<MudButton>(31);
            card.AddComponentParameter(32, "Color", Color.Primary);
            card.AddComponentParameter(33, "Variant", Variant.Filled);
            card.AddComponentParameter(34, "Disabled", _working);
            card.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelDeletion));
            card.AddComponentParameter(36, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12.5 8c-2.65 0-5.05.99-6.9 2.6L2 7v9h9l-3.62-3.62c1.39-1.16 3.16-1.88 5.12-1.88 3.54 0 6.55 2.31 7.6 5.5l2.37-.78C21.08 11.03 17.15 8 12.5 8z\"/>");
            card.AddComponentParameter(37, "data-testid", "account-deletion-cancel-pending");
            card.AddComponentParameter(38, "ChildContent", (RenderFragment)(label => label.AddContent(39, L["CancelButton"].Value)));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before InitializeAsync means a Changed event raised during initialization
        // still reaches OnStateChanged.
        State.Changed += OnStateChanged;
        await State.InitializeAsync().ConfigureAwait(false);
        // Read after the await so it reflects whatever initialization loaded.
        _pending = State.Pending;
    }

    private void OnStateChanged()
    {
        // Hop back to the renderer before mutating _pending or calling
        // StateHasChanged — the event may be raised on another thread.
        InvokeAsync(() =>
        {
            // Pending is re-read from the service instead of being passed with the event, so if
            // several events queue up, each one applies the latest value.
            _pending = State.Pending;
            StateHasChanged();
        }).ObserveRenderTask(Logger, "DangerZoneSection.OnStateChanged");
    }

    private async Task OpenDialog()
    {
        // The finally block clears this flag even when ShowAsync, the dialog result or the
        // re-fetch throws, but the exception itself still propagates to the caller.
        _working = true;
        try
        {
            var options = new DialogOptions { CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true };
            // No title is passed; the dialog supplies its own content.
            var dialogRef = await Dialogs.ShowAsync<AccountDeletionDialog>((string?)null, options).ConfigureAwait(false);
            var closed = await dialogRef.Result.ConfigureAwait(false);

            // Dialog returned cancel — leave state untouched.
            if (closed is null || closed.Canceled)
            {
                return;
            }

            // Confirmed — re-fetch the pending row.
            var resultDto = await Api.GetMyDeletionAsync().ConfigureAwait(false);
            // The shared state is updated first, which may raise Changed for other subscribers,
            // this one included. resultDto can be null if the server reports no pending row, and
            // the idle view then stays in place.
            State.SetPending(resultDto);
            _pending = resultDto;
            Logger.LogInformation("Privacy.AccountDeletion.UI pending deletion confirmed; hasPending {HasPending}", resultDto is not null);
        }
        finally
        {
            _working = false;
        }
    }

    private async Task CancelDeletion()
    {
        _working = true;
        try
        {
            // Only a success status clears the pending state. Any other status keeps the pending
            // view and shows the error snackbar; only HttpRequestException is caught below, so
            // other exceptions propagate after the finally block.
            var resp = await Api.CancelMyDeletionAsync().ConfigureAwait(false);
            if (resp.IsSuccessStatusCode)
            {
                State.SetPending(null);
                _pending = null;
                Logger.LogInformation("Privacy.AccountDeletion.UI scheduled deletion cancelled; status {StatusCode}", (int)resp.StatusCode);
                Snackbar.Add(L["CancelledSnackbar"], Severity.Success);
            }
            else
            {
                Logger.LogError("Privacy.AccountDeletion.UI failed to cancel scheduled deletion; status {StatusCode}", (int)resp.StatusCode);
                Snackbar.Add(L["ErrorSnackbar"], Severity.Error);
            }
        }
        catch (System.Net.Http.HttpRequestException ex)
        {
            Logger.LogError(ex, "Privacy.AccountDeletion.UI failed to cancel scheduled deletion");
            Snackbar.Add(L["ErrorSnackbar"], Severity.Error);
        }
        finally
        {
            _working = false;
        }
    }

    public void Dispose()
    {
        // Without this, the state service would keep a reference to this component and go on
        // invoking OnStateChanged after disposal.
        State.Changed -= OnStateChanged;
    }
}
