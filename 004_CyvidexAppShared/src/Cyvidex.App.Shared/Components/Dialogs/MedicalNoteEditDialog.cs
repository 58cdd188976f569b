/*
 * Presents a MudBlazor dialog for a medical note's subject, date and body, and saves the note
 * itself through the API client. It makes a create call for the given patient when no note was
 * passed in, and otherwise updates that note. OnParametersSet copies an existing note into the
 * private fields the inputs bind to, and SaveAsync reads them back. A successful save closes the
 * dialog with true. A null reply or an exception is logged and shown as an error snackbar, and the
 * dialog stays open so the user can try again.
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

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Add or edit a medical note (title / when / body) for a patient. With a <see cref="Note"/> it edits that note;
/// without one it creates a new note for the patient identified by <see cref="PatientUserId"/>.
/// Closes with <see langword="true"/> when saved.
/// </summary>
public class MedicalNoteEditDialog : ComponentBase
{
    [CascadingParameter] MudBlazor.IMudDialogInstance Dialog { get; set; } = null!;
    [Inject] ICyvidexApiClient Api { get; set; } = null!;
    [Inject] ISnackbar Snackbar { get; set; } = null!;
    [Inject] ILogger<MedicalNoteEditDialog> Logger { get; set; } = null!;
    [Inject] IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.MedicalNoteEditDialog> L { get; set; } = null!;

    /// <summary>The patient (user) id — required when creating a new note; not used to save an edit.</summary>
    [Parameter] public Guid PatientUserId { get; set; }
    /// <summary>The note to edit; null to create a new note.</summary>
    [Parameter] public MedicalNoteDto? Note { get; set; }

    /// <summary>
    /// These are editable copies bound to the inputs. A new note starts with an empty subject and
    /// body and today's local date; _busy disables Save while a request is running.
    /// </summary>
    private string _title = string.Empty;
    private string _body = string.Empty;
    private DateTime? _noteAt = DateTime.Today;
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddAttribute(3, "Label", (string)CL["Subject"]);
            content.AddAttribute(4, "Required", true);
            content.AddAttribute(5, "MaxLength", 200);
            content.AddAttribute(6, "data-testid", "note-name-input");
            content.AddAttribute(7, "Value", _title);
            content.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _title = value; }));
            content.CloseComponent();

            content.OpenComponent<MudDatePicker>(9);
            content.AddAttribute(10, "Label", (string)L["NoteAt"]);
            content.AddAttribute(11, "Required", true);
            content.AddAttribute(12, "HelperText", (string)L["NoteAtHelp"]);
            content.AddAttribute(13, "Class", "mt-3");
            content.AddAttribute(14, "Date", _noteAt);
            // Only the day matters: SaveAsync reduces the picked value to its date and compares it
            // with the existing note's local day.
            content.AddAttribute(15, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => { _noteAt = value; }));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(16);
            content.AddAttribute(17, "Label", (string)L["Body"]);
            content.AddAttribute(18, "Required", true);
            content.AddAttribute(19, "Lines", 8);
            content.AddAttribute(20, "MaxLength", 8000);
            content.AddAttribute(21, "Class", "mt-3");
            content.AddAttribute(22, "Value", _body);
            content.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _body = value; }));
            content.CloseComponent();
        }));
        builder.AddAttribute(24, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(25);
            actions.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, (string)CL["Cancel"])));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(29);
            actions.AddAttribute(30, "Color", Color.Primary);
            actions.AddAttribute(31, "Variant", Variant.Filled);
            actions.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // This is read on each render. Blazor re-renders when SaveAsync first awaits, so the
            // button stays disabled during the API call and is enabled again after it finishes.
            actions.AddAttribute(33, "Disabled", _busy);
            actions.AddAttribute(34, "data-testid", "note-save");
            actions.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// This runs every time parameters are set, not only once, so each call overwrites the fields
    /// with the note's stored values. With no note nothing changes and the defaults stay. The
    /// stored time is converted to local time before its day is taken.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Note is not null)
        {
            _title = Note.Title;
            _body = Note.Body;
            _noteAt = Note.NoteAt.LocalDateTime.Date;
        }
    }

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // If the subject or body is blank, or no date is picked, the method returns silently: no
        // request, no message, and the dialog stays open.
        if (string.IsNullOrWhiteSpace(_title) || string.IsNullOrWhiteSpace(_body) || _noteAt is null)
            return;

        _busy = true;
        try
        {
            // If an edited note keeps the same local day, its original timestamp is sent back
            // unchanged, with its time and offset. Otherwise the picked day is sent as midnight
            // with a zero offset. Setting the kind to Unspecified stops the DateTimeOffset
            // constructor from rejecting a Local-kind value, which it accepts only with the local
            // offset.
            var noteAt = Note is not null && _noteAt.Value.Date == Note.NoteAt.LocalDateTime.Date
                ? Note.NoteAt
                : new DateTimeOffset(DateTime.SpecifyKind(_noteAt.Value, DateTimeKind.Unspecified), TimeSpan.Zero);

            MedicalNoteDto? result;
            // PatientUserId is used only on this create path; an update is addressed by the note's
            // own id.
            if (Note is null)
                result = await Api.CreateMedicalNoteAsync(PatientUserId, new MedicalNoteCreateDto(_title, _body, noteAt));
            else
                result = await Api.UpdateMedicalNoteAsync(Note.Id, new MedicalNoteUpdateDto(_title, _body, noteAt));

            // A null reply is handled like an exception but logged without one. The patient id is
            // included so failed create calls can be traced.
            if (result is null)
            {
                Logger.LogError(
                    "Medical.MedicalNote.UI: save returned null (IsEdit={IsEdit}, NoteId={NoteId}, PatientUserId={PatientUserId})",
                    Note is not null, Note?.Id, PatientUserId);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation(
                "Medical.MedicalNote.UI: note saved (IsEdit={IsEdit}, NoteId={NoteId})",
                Note is not null, result.Id);
            // The caller receives only true, not the DTO the API returned.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (Exception ex)
        {
            Logger.LogError(ex,
                "Medical.MedicalNote.UI: failed to save note (IsEdit={IsEdit}, NoteId={NoteId})",
                Note is not null, Note?.Id);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // This runs on every exit from the try block, including the null-result return and
            // caught errors, so Save is enabled again whenever the dialog stays open.
            _busy = false;
        }
    }
}
