/*
 * Creates or edits one medication plan entry in a MudBlazor dialog whose UI is built by hand with
 * RenderTreeBuilder instead of markup. When an existing Entry is passed, OnParametersSet copies it
 * into private backing fields, and every input's ValueChanged callback writes back into those same
 * fields. SaveAsync reads the fields, sends a create DTO when Entry is null or an update DTO
 * otherwise, and closes the dialog with Ok(true) on a non-null result. A null result or an
 * exception is logged, shown as an error snackbar, and leaves the dialog open. The date pickers
 * only render for the Temporaer section, but whatever dates the fields hold are sent for any
 * section.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Dialogs;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class MedicationEntryEditDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the surrounding MudDialog as a cascading value; Cancel and SaveAsync close the
    /// dialog through it.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// Null selects create mode and non-null selects edit mode; both OnParametersSet and SaveAsync
    /// branch on this.
    /// </summary>
    [Parameter] public MedicationPlanEntryDto? Entry { get; set; }
    /// <summary>
    /// Listed after a leading "no category" item in the category select, so with no parameter given
    /// only that item appears.
    /// </summary>
    [Parameter] public IReadOnlyList<MedicationCategoryDto> Categories { get; set; } = Array.Empty<MedicationCategoryDto>();
    [Inject] private ILogger<MedicationEntryEditDialog> Logger { get; set; } = null!;

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<MedicationEntryEditDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Backing fields that mirror the DTO properties one to one; in create mode _section and _kind
    /// start at their enums' zero value and the strings start null, except _tradeName, which starts
    /// empty.
    /// </summary>
    private BmpSection _section;
    private MedicationEntryKind _kind;
    private Guid? _categoryId;
    private string _tradeName = string.Empty;
    private string? _activeIngredient;
    private string? _strengthText;
    private string? _formCode;
    private string? _formLabel;
    private string? _dosageMorning;
    private string? _dosageNoon;
    private string? _dosageEvening;
    private string? _dosageNight;
    private string? _dosageFreeText;
    private string? _unitCode;
    private string? _hinweis;
    private string? _grund;
    private bool _isAllergyConcern;
    private string? _pzn;
    private DateTime? _startDate;
    private DateTime? _endDate;
    /// <summary>
    /// Disables the save button while a request runs; SaveAsync resets it in finally so a thrown
    /// exception can't leave the button disabled.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// Literal sequence numbers stay fixed across renders so the renderer's diff can match frames;
    /// content and actions are separate fragments passed to MudDialog.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "min-width: 640px;");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder b)
    {
        b.OpenComponent<MudGrid>(0);
        b.AddComponentParameter(1, "Spacing", 2);
        b.AddAttribute(2, "ChildContent", (RenderFragment)RenderFields);
        b.CloseComponent();
    }

    /// <summary>
    /// Each field sits in its own region through Item, so every inner fragment can restart its
    /// sequence numbers at 0 without clashing. The xs widths are in a 12-column grid: 6+6 puts
    /// section and kind on one row, the four 3-wide dosage fields fill one row, and free text 9
    /// plus unit 3 fill the next.
    /// </summary>
    private void RenderFields(RenderTreeBuilder b)
    {
        Item(b, 0, 6, RenderSectionSelect);
        Item(b, 1, 6, RenderKindSelect);
        Item(b, 2, 12, RenderCategorySelect);
        Item(b, 3, 12, TextField(L["TradeName"], _tradeName, v => _tradeName = v, 256, required: true, testId: "medication-name-input"));
        Item(b, 4, 8, TextField(L["ActiveIngredient"], _activeIngredient, v => _activeIngredient = v, 256));
        Item(b, 5, 4, TextField(L["Strength"], _strengthText, v => _strengthText = v, 64));
        Item(b, 6, 4, TextField(L["FormCode"], _formCode, v => _formCode = v, 16, placeholder: "z.B. TAB"));
        Item(b, 7, 8, TextField(L["FormLabel"], _formLabel, v => _formLabel = v, 64, placeholder: "z.B. Tablette"));

        Item(b, 8, 12, RenderDosageHeader);
        Item(b, 9, 3, TextField(L["Morning"], _dosageMorning, v => _dosageMorning = v, 32));
        Item(b, 10, 3, TextField(L["Noon"], _dosageNoon, v => _dosageNoon = v, 32));
        Item(b, 11, 3, TextField(L["Evening"], _dosageEvening, v => _dosageEvening = v, 32));
        Item(b, 12, 3, TextField(L["Night"], _dosageNight, v => _dosageNight = v, 32));
        Item(b, 13, 9, TextField(L["DosageFreeText"], _dosageFreeText, v => _dosageFreeText = v, 512, helperText: L["DosageFreeTextHelp"]));
        Item(b, 14, 3, TextField(L["Unit"], _unitCode, v => _unitCode = v, 32, placeholder: "Stück, ml, Hub …"));

        Item(b, 15, 6, TextField(L["Grund"], _grund, v => _grund = v, 500));
        Item(b, 16, 6, TextField(L["Hinweis"], _hinweis, v => _hinweis = v, 1000));

        Item(b, 17, 6, TextField(L["Pzn"], _pzn, v => _pzn = v, 16, helperText: L["PznHelp"]));
        Item(b, 18, 6, RenderAllergySwitch);

        // Switching the section to or from Temporaer adds or removes only regions 19 and 20; the
        // earlier regions keep their numbers, so the other fields' frames are left untouched.
        if (_section == BmpSection.Temporaer)
        {
            Item(b, 19, 6, DatePicker(L["StartDate"], _startDate, v => _startDate = v));
            Item(b, 20, 6, DatePicker(L["EndDate"], _endDate, v => _endDate = v));
        }
    }

    /// <summary>
    /// Wraps content in a MudItem of width xs inside its own region, which scopes the fragment's
    /// sequence numbers.
    /// </summary>
    private static void Item(RenderTreeBuilder b, int region, int xs, RenderFragment content)
    {
        b.OpenRegion(region);
        b.OpenComponent<MudItem>(0);
        b.AddComponentParameter(1, "xs", xs);
        b.AddAttribute(2, "ChildContent", content);
        b.CloseComponent();
        b.CloseRegion();
    }

    private void RenderSectionSelect(RenderTreeBuilder b)
    {
        b.OpenComponent<MudSelect<BmpSection>>(0);
        // The explicit cast turns the LocalizedString into a plain string, so the Label parameter
        // receives a string.
        b.AddComponentParameter(1, "Label", (string)L["Section"]);
        b.AddComponentParameter(2, "Required", true);
        b.AddComponentParameter(3, "Value", _section);
        // Creating the callback with this as receiver re-renders the dialog after each change,
        // which is what makes the date pickers appear as soon as Temporaer is picked.
        b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<BmpSection>(this, v => _section = v));
        b.AddAttribute(5, "ChildContent", (RenderFragment)(items =>
        {
            // Lists every defined member, so an unmapped member still appears, labelled by
            // SectionLabel's ToString fallback.
            foreach (var s in Enum.GetValues<BmpSection>())
            {
                items.OpenComponent<MudSelectItem<BmpSection>>(0);
                items.AddComponentParameter(1, "Value", s);
                items.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(0, SectionLabel(s))));
                items.CloseComponent();
            }
        }));
        b.CloseComponent();
    }

    private void RenderKindSelect(RenderTreeBuilder b)
    {
        b.OpenComponent<MudSelect<MedicationEntryKind>>(0);
        b.AddComponentParameter(1, "Label", (string)L["Kind"]);
        b.AddComponentParameter(2, "Required", true);
        b.AddComponentParameter(3, "Value", _kind);
        b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<MedicationEntryKind>(this, v => _kind = v));
        b.AddAttribute(5, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var k in Enum.GetValues<MedicationEntryKind>())
            {
                items.OpenComponent<MudSelectItem<MedicationEntryKind>>(0);
                items.AddComponentParameter(1, "Value", k);
                items.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(0, KindLabel(k))));
                items.CloseComponent();
            }
        }));
        b.CloseComponent();
    }

    private void RenderCategorySelect(RenderTreeBuilder b)
    {
        b.OpenComponent<MudSelect<Guid?>>(0);
        b.AddComponentParameter(1, "Label", (string)L["Category"]);
        b.AddComponentParameter(2, "HelperText", (string)L["CategoryHelp"]);
        b.AddComponentParameter(3, "Value", _categoryId);
        b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _categoryId = v));
        b.AddAttribute(5, "ChildContent", (RenderFragment)(items =>
        {
            // The null-valued first item means "no category"; choosing it on an existing
            // categorised entry makes SaveAsync set clearCategory.
            items.OpenComponent<MudSelectItem<Guid?>>(0);
            items.AddComponentParameter(1, "Value", (Guid?)null);
            items.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(0, (string)L["NoCategory"])));
            items.CloseComponent();
            foreach (var category in Categories)
            {
                // Sequence numbers 3–5 keep the loop's items distinct from the null item's 0–2;
                // every loop iteration reuses the same numbers.
                items.OpenComponent<MudSelectItem<Guid?>>(3);
                items.AddComponentParameter(4, "Value", (Guid?)category.Id);
                // The foreach variable is fresh per iteration in C#, so each lambda shows its own
                // category's name.
                items.AddAttribute(5, "ChildContent", (RenderFragment)(c => c.AddContent(0, category.Name)));
                items.CloseComponent();
            }
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// A heading and a caption share one full-width grid item, so they use sequence numbers 0–7 in
    /// a single frame list.
    /// </summary>
    private void RenderDosageHeader(RenderTreeBuilder b)
    {
        b.OpenComponent<MudText>(0);
        b.AddComponentParameter(1, "Typo", Typo.subtitle2);
        b.AddComponentParameter(2, "Class", "mt-3 mb-1");
        b.AddAttribute(3, "ChildContent", (RenderFragment)(c => c.AddContent(0, (string)L["DosageHeader"])));
        b.CloseComponent();
        b.OpenComponent<MudText>(4);
        b.AddComponentParameter(5, "Typo", Typo.caption);
        b.AddComponentParameter(6, "Class", "mud-text-secondary");
        b.AddAttribute(7, "ChildContent", (RenderFragment)(c => c.AddContent(0, (string)L["DosageHelp"])));
        b.CloseComponent();
    }

    private void RenderAllergySwitch(RenderTreeBuilder b)
    {
        b.OpenComponent<MudSwitch<bool>>(0);
        b.AddComponentParameter(1, "Label", (string)L["AllergyConcern"]);
        b.AddComponentParameter(2, "Color", Color.Warning);
        b.AddComponentParameter(3, "Value", _isAllergyConcern);
        b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _isAllergyConcern = v));
        b.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment that captures value at the moment it is built; RenderFields builds it
    /// anew on each render, so the field always shows the current backing value. Optional
    /// parameters are emitted only when given, while their sequence numbers stay fixed, which keeps
    /// the diff stable whether or not they are present.
    /// </summary>
    private RenderFragment TextField(string label, string? value, Action<string> setter, int maxLength,
        bool required = false, string? placeholder = null, string? helperText = null, string? testId = null) => b =>
    {
        b.OpenComponent<MudTextField<string>>(0);
        b.AddComponentParameter(1, "Label", label);
        if (required) b.AddComponentParameter(2, "Required", true);
        if (placeholder is not null) b.AddComponentParameter(3, "Placeholder", placeholder);
        if (helperText is not null) b.AddComponentParameter(4, "HelperText", helperText);
        b.AddComponentParameter(5, "MaxLength", maxLength);
        if (testId is not null) b.AddAttribute(6, "data-testid", testId);
        b.AddComponentParameter(7, "Value", value);
        b.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
        b.CloseComponent();
    };

    /// <summary>
    /// Binds MudDatePicker's nullable Date and DateChanged the same way TextField binds Value,
    /// re-rendering the dialog after each pick.
    /// </summary>
    private RenderFragment DatePicker(string label, DateTime? value, Action<DateTime?> setter) => b =>
    {
        b.OpenComponent<MudDatePicker>(0);
        b.AddComponentParameter(1, "Label", label);
        b.AddComponentParameter(2, "Date", value);
        b.AddComponentParameter(3, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, setter));
        b.CloseComponent();
    };

    /// <summary>
    /// Cancel uses the shared Common localizer, and Save is disabled while _busy is set.
    /// </summary>
    private void RenderActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(0);
        b.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        b.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(0, (string)CL["Cancel"])));
        b.CloseComponent();
        b.OpenComponent<MudButton>(3);
        b.AddComponentParameter(4, "Color", Color.Primary);
        b.AddComponentParameter(5, "Variant", Variant.Filled);
        b.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        b.AddComponentParameter(7, "Disabled", _busy);
        b.AddAttribute(8, "data-testid", "medication-save");
        b.AddAttribute(9, "ChildContent", (RenderFragment)(c => c.AddContent(0, (string)CL["Save"])));
        b.CloseComponent();
    }

    /// <summary>
    /// Runs on first render and again whenever the parent passes parameters; with a non-null Entry
    /// it reloads every field, replacing anything typed so far, and with a null Entry it leaves the
    /// fields untouched.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Entry is null) return;
        _section = Entry.Section;
        _kind = Entry.Kind;
        _categoryId = Entry.CustomCategoryId;
        _tradeName = Entry.TradeName;
        _activeIngredient = Entry.ActiveIngredient;
        _strengthText = Entry.StrengthText;
        _formCode = Entry.FormCode;
        _formLabel = Entry.FormLabel;
        _dosageMorning = Entry.DosageMorning;
        _dosageNoon = Entry.DosageNoon;
        _dosageEvening = Entry.DosageEvening;
        _dosageNight = Entry.DosageNight;
        _dosageFreeText = Entry.DosageFreeText;
        _unitCode = Entry.UnitCode;
        _hinweis = Entry.Hinweis;
        _grund = Entry.Grund;
        _isAllergyConcern = Entry.IsAllergyConcern;
        _pzn = Entry.Pzn;
        // Takes the calendar day in UTC: a value at 23:30 with offset −02:00 is 01:30 UTC on the
        // next day, so the picker shows that next day.
        _startDate = Entry.StartDate?.UtcDateTime.Date;
        _endDate = Entry.EndDate?.UtcDateTime.Date;
    }

    /// <summary>
    /// Closes with a canceled result, so nothing is saved and the caller gets no Ok value.
    /// </summary>
    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // A blank or whitespace-only trade name returns silently: no request and no snackbar,
        // leaving the Required field marker as the only cue.
        if (string.IsNullOrWhiteSpace(_tradeName)) return;
        _busy = true;
        try
        {
            // Rebuilds each picked day as midnight at offset zero, matching the UTC day read in
            // OnParametersSet. SpecifyKind Unspecified matters because the DateTimeOffset
            // constructor throws when a Local- or Utc-kind DateTime does not agree with the given
            // offset.
            var start = _startDate is null ? (DateTimeOffset?)null
                : new DateTimeOffset(DateTime.SpecifyKind(_startDate.Value, DateTimeKind.Unspecified), TimeSpan.Zero);
            var end = _endDate is null ? (DateTimeOffset?)null
                : new DateTimeOffset(DateTime.SpecifyKind(_endDate.Value, DateTimeKind.Unspecified), TimeSpan.Zero);

            MedicationPlanEntryDto? result;
            if (Entry is null)
            {
                // The DTO is positional, so arguments must follow its constructor order; the two
                // literal nulls are values this dialog never sets.
                result = await Api.AddMedicationEntryAsync(new MedicationPlanEntryCreateDto(
                    _section, _categoryId, _kind,
                    _tradeName, _activeIngredient, _strengthText, _formCode, _formLabel,
                    _dosageMorning, _dosageNoon, _dosageEvening, _dosageNight, _dosageFreeText, _unitCode,
                    _hinweis, _grund, _isAllergyConcern, null, _pzn, null, start, end));
            }
            else
            {
                // True only when the entry had a category and the user now picked none. For
                // example, category X → none gives true, none → none gives false, and X → Y gives
                // false, so a removal can be told apart from an entry that never had a category.
                bool clearCategory = Entry.CustomCategoryId is not null && _categoryId is null;
                // The leading null and the two null slots later in the list are constructor
                // positions this dialog never fills.
                result = await Api.UpdateMedicationEntryAsync(Entry.Id, new MedicationPlanEntryUpdateDto(
                    null, _section, _categoryId, clearCategory, _kind,
                    _tradeName, _activeIngredient, _strengthText, _formCode, _formLabel,
                    _dosageMorning, _dosageNoon, _dosageEvening, _dosageNight, _dosageFreeText, _unitCode,
                    _hinweis, _grund, _isAllergyConcern, null, _pzn, null, start, end));
            }

            // A null result counts as a failed save: it is logged with context, and the dialog
            // stays open so the user can retry.
            if (result is null)
            {
                Logger.LogError(
                    "Medical.MedicationEntry.UI: save returned null (IsEdit={IsEdit}, EntryId={EntryId}, Section={Section}, Kind={Kind})",
                    Entry is not null, Entry?.Id, _section, _kind);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation(
                "Medical.MedicationEntry.UI: entry saved (IsEdit={IsEdit}, EntryId={EntryId}, Section={Section}, Kind={Kind}, AllergyConcern={AllergyConcern})",
                Entry is not null, Entry?.Id, _section, _kind, _isAllergyConcern);
            // Ok(true) reports a successful save to whoever awaits the dialog's result.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (Exception ex)
        {
            // Any exception from building the DTOs or from the API call ends here; the user sees
            // the same generic error as for a null result, and the dialog remains open.
            Logger.LogError(
                ex,
                "Medical.MedicationEntry.UI: failed to save entry (IsEdit={IsEdit}, EntryId={EntryId})",
                Entry is not null, Entry?.Id);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally { _busy = false; }
    }

    /// <summary>
    /// Maps each known section to a localized label and falls back to the enum name for members
    /// without one.
    /// </summary>
    private string SectionLabel(BmpSection s) => s switch
    {
        BmpSection.Dauer => L["SectionDauer"],
        BmpSection.Bedarf => L["SectionBedarf"],
        BmpSection.Temporaer => L["SectionTemporaer"],
        _ => s.ToString()
    };

    /// <summary>
    /// Same pattern as SectionLabel, applied to entry kinds.
    /// </summary>
    private string KindLabel(MedicationEntryKind k) => k switch
    {
        MedicationEntryKind.Prescription => L["KindPrescription"],
        MedicationEntryKind.SelfMedication => L["KindSelfMedication"],
        MedicationEntryKind.DietarySupplement => L["KindDietarySupplement"],
        _ => k.ToString()
    };
}
