/*
 * Shows a pending-deletion warning and lets the member cancel it. It listens to the shared
 * deletion state, re-renders when it changes, and asks the API to cancel. On success it clears the
 * pending entry in that state; on failure it shows an error snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Privacy;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Components.Privacy;

/// <summary>
/// Warning banner shown when the signed-in member already has a
/// pending account deletion. Shows the scheduled date and gives
/// them a one-tap cancel.
/// </summary>
public partial class AccountDeletionBanner : ComponentBase, IDisposable
{
#pragma warning disable CA1848
    [Inject] private ILogger<AccountDeletionBanner> Logger { get; set; } = default!;
#pragma warning restore CA1848
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Privacy.AccountDeletionBanner> L { get; set; } = default!;
    [Inject] private IAccountDeletionState State { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Only Dismiss sets this, and nothing here resets it.
    /// </summary>
    private bool _dismissed;
    /// <summary>
    /// True only while CancelDeletion runs; the finally block resets it on every path.
    /// </summary>
    private bool _working;

    protected override async Task OnInitializedAsync()
    {
        // Subscribes before InitializeAsync so a Changed raised during initialization still
        // re-renders; Dispose removes it.
        State.Changed += OnStateChanged;
        await State.InitializeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Changed may fire outside the renderer's context, so InvokeAsync marshals StateHasChanged.
    /// The task is not awaited here but handed to ObserveRenderTask with a logger and label.
    /// </summary>
    private void OnStateChanged() => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, "AccountDeletionBanner.OnStateChanged");

    private void Dismiss() => _dismissed = true;

    private async Task CancelDeletion()
    {
        _working = true;
        try
        {
            var response = await Api.CancelMyDeletionAsync().ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                // Success clears the pending entry in the shared state rather than touching the
                // banner directly.
                State.SetPending(null);
            }
            else
            {
                Snackbar.Add(L["Cancel"], Severity.Error);
            }
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            Snackbar.Add(L["Cancel"], Severity.Error);
        }
        finally
        {
            _working = false;
        }
    }

    /// <summary>
    /// Unsubscribing keeps the shared state from holding on to the disposed component.
    /// </summary>
    public void Dispose() => State.Changed -= OnStateChanged;
}
