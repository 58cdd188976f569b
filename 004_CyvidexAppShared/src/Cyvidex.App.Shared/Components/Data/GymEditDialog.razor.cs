/*
 * Edits a gym's name and description in a dialog and saves them through the API client.
 * OnParametersSet copies the Gym parameter into the _name and _description fields, the text fields
 * write user edits back into them, and SaveAsync sends the trimmed values with UpdateGymAsync. The
 * Save button is disabled while a save runs or the name is blank. The dialog closes with the
 * returned gym only when the call returns one; otherwise it stays open and shows a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Data;

/// <summary>
/// Platform admin: edits a gym's name and description (<see cref="GymUpdateDto"/>); the URL
/// slug is shown read-only. The dialog saves; it closes with the updated <see cref="GymDto"/>
/// and the caller reloads its list.
/// </summary>
public class GymEditDialog : ComponentBase
{
    /// <summary>
    /// Passed only to the name field's MaxLength, so the cap is applied by the UI control and
    /// SaveAsync does not check the length itself.
    /// </summary>
    private const int NameMaxLength = 128;
    private const int DescriptionMaxLength = 2000;

    /// <summary>
    /// Supplied by MudBlazor when the component is shown as a dialog; the null-conditional calls
    /// make Cancel and Close do nothing when no dialog instance is cascaded.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    [Inject] private ILogger<GymEditDialog> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Components.Data.GymEditDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>The gym to edit.</summary>
    [Parameter, EditorRequired] public GymDto Gym { get; set; } = null!;

    private string _name = string.Empty;
    private string _description = string.Empty;
    /// <summary>
    /// True while UpdateGymAsync is in flight; it disables Save so repeated clicks during the
    /// request are blocked, and the finally block clears it on every exit path.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// Only a non-blank name is required; the description may be empty. Example: "  " fails, while
    /// " Gym A " passes and is saved as "Gym A".
    /// </summary>
    private bool IsValid => !string.IsNullOrWhiteSpace(_name);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", CL["Name"].Value);
            content.AddComponentParameter(4, "Required", true);
            content.AddComponentParameter(5, "MaxLength", NameMaxLength);
            content.AddComponentParameter(6, "Immediate", true);
            content.AddComponentParameter(7, "data-testid", "gym-name-input");
            content.AddComponentParameter(8, "Value", _name);
            // A null value from the field is stored as an empty string so that IsValid and the
            // Trim calls in SaveAsync never see null.
            content.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value ?? string.Empty));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(10);
            content.AddComponentParameter(11, "Label", CL["Slug"].Value);
            // The slug is shown from the parameter, disabled and with no ValueChanged, so the user
            // cannot edit it here.
            content.AddComponentParameter(12, "Value", Gym.Slug);
            content.AddComponentParameter(13, "Disabled", true);
            content.AddComponentParameter(14, "Class", "mt-3");
            content.AddComponentParameter(15, "HelperText", L["SlugLocked"].Value);
            content.AddComponentParameter(16, "data-testid", "gym-slug-input");
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(17);
            content.AddComponentParameter(18, "Label", CL["Description"].Value);
            content.AddComponentParameter(19, "Lines", 3);
            content.AddComponentParameter(20, "MaxLength", DescriptionMaxLength);
            content.AddComponentParameter(21, "Class", "mt-3");
            content.AddComponentParameter(22, "data-testid", "gym-description-input");
            content.AddComponentParameter(23, "Value", _description);
            content.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value ?? string.Empty));
            content.CloseComponent();
        }));
        builder.AddAttribute(25, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(26);
            actions.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(28, "ChildContent", (RenderFragment)(text => text.AddContent(29, CL["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(30);
            actions.AddComponentParameter(31, "Color", Color.Primary);
            actions.AddComponentParameter(32, "Variant", Variant.Filled);
            actions.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // Re-evaluated on each render. Because Immediate pushes every keystroke, the button
            // enables as soon as the name becomes non-blank, without waiting for the field to lose
            // focus.
            actions.AddComponentParameter(34, "Disabled", _busy || !IsValid);
            actions.AddComponentParameter(35, "data-testid", "gym-save");
            actions.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddContent(37, CL["Save"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter set and copies the gym into the editable fields, so a new Gym value
    /// from the parent replaces unsaved edits; a null Description becomes empty so the field and
    /// Trim work.
    /// </summary>
    protected override void OnParametersSet()
    {
        _name = Gym.Name;
        _description = Gym.Description ?? string.Empty;
    }

    private void Cancel() => Dialog?.Cancel();

    private async Task SaveAsync()
    {
        // Guards the request on its own, independent of the button's Disabled state.
        if (!IsValid)
        {
            return;
        }

        _busy = true;
        try
        {
            // GymDto carries no row version: send none (last write wins unless the API objects).
            var updated = await Api.UpdateGymAsync(Gym.Id, new GymUpdateDto(_name.Trim(), _description.Trim(), null!));
            // A null result counts as a failed save: it is logged as a warning, an error snackbar
            // is shown, and the dialog stays open with the input intact.
            if (updated is null)
            {
                Logger.LogWarning("Platform.Gyms.Edit.UI: API returned no gym (not found or forbidden) GymId={GymId}", Gym.Id);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation("Platform.Gyms.Edit.UI: gym updated GymId={GymId}", Gym.Id);
            // Only the success path closes the dialog, passing the gym returned by the API so the
            // caller gets the stored values.
            Dialog?.Close(DialogResult.Ok(updated));
        }
        catch (InvalidOperationException)
        {
            // UpdateGymAsync maps 409 Conflict to this.
            Logger.LogWarning("Platform.Gyms.Edit.UI: concurrency conflict GymId={GymId}", Gym.Id);
            Snackbar.Add(L["ConcurrencyConflict"], Severity.Warning);
        }
        catch (HttpRequestException ex)
        {
            // StatusCode is null when the request failed before any HTTP response arrived, so the
            // log may show an empty status.
            Logger.LogWarning(ex, "Platform.Gyms.Edit.UI: failed GymId={GymId} StatusCode={StatusCode}", Gym.Id, ex.StatusCode);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // Cleared on success, on the early return and after caught errors alike; other
            // exception types still propagate once this runs.
            _busy = false;
        }
    }
}
