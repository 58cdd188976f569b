/*
 * Shows a MudBlazor dialog that asks for a free-text escalation note, closes with the trimmed note
 * as an Ok result on confirm, and closes with a cancellation otherwise. _note is its only state.
 * The text field writes that state on every keystroke and re-renders, so the confirm button's
 * Disabled flag follows the text as it is typed. Confirm checks the note again before closing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components.Dialogs;

// Confirmation dialog for ticket escalation.
// Captures the user's escalation note, which gives a human reviewer the
// user's own framing of why an automated diagnosis didn't resolve the
// ticket.
//
//   * No stacktrace, IP, device fingerprint, or DeviceId is shown in
//     the dialog.
//   * The confirm button is disabled while the note is empty so the
//     dialog can only confirm with non-whitespace context.
public class EscalateTicketDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.EscalateTicketDialog> L { get; set; } = default!;

    /// <summary>
    /// Empty at open, so the confirm button starts disabled.
    /// </summary>
    private string _note = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(2);
            content.AddComponentParameter(3, "Typo", Typo.body2);
            content.AddComponentParameter(4, "Class", "mb-3 mud-text-secondary");
            content.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, L["Intro"].Value)));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(7);
            content.AddComponentParameter(8, "AutoFocus", true);
            content.AddComponentParameter(9, "Label", L["NoteLabel"].Value);
            content.AddComponentParameter(10, "Placeholder", L["NotePlaceholder"].Value);
            // Immediate makes ValueChanged fire on each input rather than on blur; without it, the
            // button would stay disabled until the field lost focus.
            content.AddComponentParameter(11, "Immediate", true);
            content.AddComponentParameter(12, "Lines", 4);
            // Limits the field to 2000 characters of input.
            content.AddComponentParameter(13, "MaxLength", 2000);
            content.AddComponentParameter(14, "Variant", Variant.Outlined);
            content.AddAttribute(15, "data-testid", "escalate-note");
            content.AddComponentParameter(16, "Value", _note);
            // The handler stores the note and then re-renders, so the confirm button's Disabled
            // value is computed again from the new text.
            content.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
            {
                _note = value;
                StateHasChanged();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(18, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(19);
            actions.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(21, "ChildContent", (RenderFragment)(text => text.AddContent(22, CL["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(23);
            actions.AddComponentParameter(24, "Color", Color.Error);
            actions.AddComponentParameter(25, "Variant", Variant.Filled);
            actions.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            // A note of only spaces or newlines counts as empty here too.
            actions.AddComponentParameter(27, "Disabled", string.IsNullOrWhiteSpace(_note));
            actions.AddAttribute(28, "data-testid", "escalate-confirm");
            actions.AddAttribute(29, "ChildContent", (RenderFragment)(text => text.AddContent(30, L["Escalate"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Ends the dialog as cancelled, with no note returned.
    /// </summary>
    private void Cancel() => Dialog.Cancel();

    private void Confirm()
    {
        // Closing is refused here as well as by the button, so a whitespace-only note is never
        // returned.
        if (string.IsNullOrWhiteSpace(_note))
        {
            return;
        }
        // Only the edges are trimmed: "  sync fails \n" comes back as "sync fails", with inner
        // spacing left as typed.
        Dialog.Close(DialogResult.Ok(_note.Trim()));
    }
}
