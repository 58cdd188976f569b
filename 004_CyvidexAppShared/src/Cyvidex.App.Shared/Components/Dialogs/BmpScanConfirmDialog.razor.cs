/*
 * Renders, in code, a dialog that previews a scanned medication plan against the existing entries
 * and lets the user choose which added and changed entries to apply. Once a preview is set,
 * OnParametersSet selects every added trade name and every changed entry id. The checkboxes add
 * keys to or remove them from those two sets, and the render code reads the sets again to show
 * checkbox state and the Apply count. ApplyAsync sends the Payload string and both key lists to
 * the API and closes the dialog with an Ok result when the API returns a status. The rendering
 * helpers take a base sequence number and use fixed offsets from it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Ressources = Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class BmpScanConfirmDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    [Parameter, EditorRequired] public BmpScanPreviewDto? Preview { get; set; }
    [Parameter, EditorRequired] public string Payload { get; set; } = string.Empty;
    [Inject] private IStringLocalizer<Ressources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Ressources.Components.Dialogs.BmpScanConfirmDialog> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Added entries are keyed by trade name, ignoring case, so two added entries whose names
    /// differ only in case share one checkbox state and are sent as one key.
    /// </summary>
    private readonly HashSet<string> _acceptedAdded = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Changed entries are keyed by the id of the existing entry they would overwrite, not by their
    /// scanned name.
    /// </summary>
    private readonly HashSet<Guid> _acceptedChanged = new();
    /// <summary>
    /// Set for the whole API call so the Apply button stays disabled and a second click cannot send
    /// a second request while the first is pending.
    /// </summary>
    private bool _applying;
    /// <summary>
    /// For example, 3 accepted additions and 2 accepted changes give 5, shown on the button as
    /// "Apply (5)".
    /// </summary>
    private int TotalAccepted => _acceptedAdded.Count + _acceptedChanged.Count;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "min-width: 720px; max-height: 90vh;");
        // Content and actions are passed as method-group fragments, so each render reads Preview
        // and the accepted sets again; a checkbox toggle therefore updates both the rows and the
        // button count.
        builder.AddComponentParameter(2, "DialogContent", (RenderFragment)RenderContent);
        builder.AddComponentParameter(3, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        var preview = Preview;
        // A null preview is the loading state: only an indeterminate progress bar is shown, and
        // the Apply button is disabled by the same null check.
        if (preview is null)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.CloseComponent();
            return;
        }

        // When parsing failed, the error alert and the raw warnings are the only content shown,
        // with no panels. The Parsed check in RenderActions keeps Apply disabled in this case.
        if (!preview.Parsed)
        {
            builder.OpenComponent<MudAlert>(3);
            builder.AddComponentParameter(4, "Severity", Severity.Error);
            builder.AddComponentParameter(5, "Variant", Variant.Outlined);
            builder.AddComponentParameter(6, "ChildContent", Text(L["ParseFailed"]));
            builder.CloseComponent();
            foreach (var warning in preview.Warnings)
            {
                RenderText(builder, 10, Typo.caption, "mud-text-secondary mt-2", Text(warning));
            }
            return;
        }

        var header = preview.Header;
        if (header is not null)
        {
            RenderText(builder, 20, Typo.subtitle2, "mb-1", content =>
            {
                content.AddContent(0, L["Header"].Value);
                content.AddContent(1, ": ");
                // A missing practitioner name shows as an em dash and a missing version as "?", so
                // the header line is always complete.
                content.AddContent(2, header.IssuingPractitionerName ?? "—");
                content.AddContent(3, " · BMP ");
                content.AddContent(4, header.BmpVersion ?? "?");
            });
            RenderText(builder, 30, Typo.caption, "mud-text-secondary mb-3 d-block", content =>
            {
                content.AddContent(0, L["Checksum"].Value);
                content.AddContent(1, ": ");
                // Shows only the first 16 characters followed by an ellipsis. Substring needs
                // Checksum to be non-null and at least 16 characters long, or it throws while
                // rendering.
                content.AddContent(2, header.Checksum.Substring(0, 16));
                content.AddContent(3, "…");
            });
        }

        // For a parsed preview the warnings are grouped into a single dense alert as a bullet
        // list, instead of the loose captions used on parse failure.
        if (preview.Warnings.Count > 0)
        {
            builder.OpenComponent<MudAlert>(40);
            builder.AddComponentParameter(41, "Severity", Severity.Warning);
            builder.AddComponentParameter(42, "Variant", Variant.Outlined);
            builder.AddComponentParameter(43, "Dense", true);
            builder.AddComponentParameter(44, "Class", "mb-3");
            builder.AddComponentParameter(45, "ChildContent", (RenderFragment)(alert =>
            {
                alert.OpenElement(0, "strong");
                alert.AddContent(1, L["Warnings"].Value);
                alert.AddContent(2, ":");
                alert.CloseElement();
                alert.OpenElement(3, "ul");
                alert.AddAttribute(4, "class", "mb-0 mt-1");
                foreach (var warning in preview.Warnings)
                {
                    alert.OpenElement(5, "li");
                    alert.AddContent(6, warning);
                    alert.CloseElement();
                }
                alert.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudExpansionPanels>(50);
        builder.AddComponentParameter(51, "MultiExpansion", true);
        // The lambda captures the local preview, so all panels render from the same instance that
        // was null-checked above.
        builder.AddComponentParameter(52, "ChildContent", (RenderFragment)(panels => RenderPanels(panels, preview)));
        builder.CloseComponent();
    }

    private void RenderPanels(RenderTreeBuilder builder, BmpScanPreviewDto preview)
    {
        // Added is expanded by default, Changed only when it has entries, Unchanged is collapsed,
        // and KeptOnlyInExisting is rendered only when it is non-empty.
        RenderPanel(builder, 0, true, Icons.Material.Filled.AddCircle, Color.Success, L["Added"], preview.Added.Count, content =>
        {
            if (preview.Added.Count == 0)
            {
                RenderText(content, 0, Typo.body2, "mud-text-secondary", Text(L["NoneAdded"]));
                return;
            }
            foreach (var entry in preview.Added)
            {
                // Each row's checkbox reads its state from the accepted set on every render. The
                // toggle lambda captures this entry's trade name, which is the key ApplyAsync
                // sends.
                RenderEntryRow(content, 10, _acceptedAdded.Contains(entry.TradeName), v => ToggleAdded(entry.TradeName, v), details =>
                {
                    RenderText(details, 0, Typo.body2, null, text =>
                    {
                        text.OpenElement(0, "strong");
                        text.AddContent(1, entry.TradeName);
                        text.CloseElement();
                        if (!string.IsNullOrEmpty(entry.StrengthText))
                        {
                            text.AddContent(2, " · ");
                            text.AddContent(3, entry.StrengthText);
                        }
                    });
                    RenderText(details, 10, Typo.caption, "mud-text-secondary", text =>
                    {
                        text.AddContent(0, SectionLabel(entry.Section));
                        text.AddContent(1, " · ");
                        text.AddContent(2, DosageDisplay(entry));
                    });
                });
            }
        });

        RenderPanel(builder, 10, preview.Changed.Count > 0, Icons.Material.Filled.Edit, Color.Warning, L["Changed"], preview.Changed.Count, content =>
        {
            if (preview.Changed.Count == 0)
            {
                RenderText(content, 0, Typo.body2, "mud-text-secondary", Text(L["NoneChanged"]));
                return;
            }
            foreach (var change in preview.Changed)
            {
                RenderEntryRow(content, 10, _acceptedChanged.Contains(change.ExistingEntryId), v => ToggleChanged(change.ExistingEntryId, v), details =>
                {
                    RenderText(details, 0, Typo.body2, null, text =>
                    {
                        text.OpenElement(0, "strong");
                        text.AddContent(1, change.FromScan.TradeName);
                        text.CloseElement();
                    });
                    RenderText(details, 10, Typo.caption, "mud-text-secondary", text =>
                    {
                        text.AddContent(0, L["Before"].Value);
                        text.AddContent(1, ": ");
                        // Before shows the stored entry's dosage and After shows the scanned one,
                        // both formatted the same way by the DosageDisplay overloads.
                        text.AddContent(2, DosageDisplay(change.Current));
                    });
                    RenderText(details, 20, Typo.caption, null, text =>
                    {
                        text.AddContent(0, L["After"].Value);
                        text.AddContent(1, ": ");
                        text.AddContent(2, DosageDisplay(change.FromScan));
                    });
                });
            }
        });

        // Unchanged and kept-only entries are listed without checkboxes, so they never enter the
        // accepted sets or the apply request.
        RenderPanel(builder, 20, false, Icons.Material.Filled.CheckCircle, Color.Default, L["Unchanged"], preview.Unchanged.Count, content =>
        {
            foreach (var entry in preview.Unchanged)
            {
                RenderText(content, 0, Typo.body2, "py-1", Text(entry.TradeName));
            }
        });

        if (preview.KeptOnlyInExisting.Count > 0)
        {
            RenderPanel(builder, 30, false, Icons.Material.Filled.History, Color.Default, L["KeptOnlyInExisting"], preview.KeptOnlyInExisting.Count, content =>
            {
                RenderText(content, 0, Typo.caption, "mud-text-secondary mb-2", Text(L["KeptOnlyHelp"]));
                foreach (var entry in preview.KeptOnlyInExisting)
                {
                    RenderText(content, 10, Typo.body2, "py-1", Text(entry.TradeName));
                }
            });
        }
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent", Text(CL["Cancel"]));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(10);
        builder.AddComponentParameter(11, "Color", Color.Primary);
        builder.AddComponentParameter(12, "Variant", Variant.Filled);
        builder.AddComponentParameter(13, "StartIcon", Icons.Material.Filled.Check);
        builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyAsync));
        // Disabled while a request is running, before a preview exists, after a failed parse, or
        // when nothing is selected. Unchecking every row therefore also disables Apply.
        builder.AddComponentParameter(15, "Disabled", _applying || Preview is null || !Preview.Parsed || (_acceptedAdded.Count == 0 && _acceptedChanged.Count == 0));
        builder.AddAttribute(16, "data-testid", "bmp-apply-btn");
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(0, L["Apply"].Value);
            content.AddContent(1, " (");
            content.AddContent(2, TotalAccepted);
            content.AddContent(3, ")");
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence numbers sequence through sequence+3, so callers space panels 10 apart. The
    /// title fragment has its own builder, so its numbering starts again at 0.
    /// </summary>
    private static void RenderPanel(RenderTreeBuilder builder, int sequence, bool expanded, string icon, Color color, string title, int count, RenderFragment content)
    {
        builder.OpenComponent<MudExpansionPanel>(sequence);
        builder.AddComponentParameter(sequence + 1, "Expanded", expanded);
        builder.AddComponentParameter(sequence + 2, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            RenderText(titleBuilder, 0, Typo.subtitle1, null, text =>
            {
                text.OpenComponent<MudIcon>(0);
                text.AddComponentParameter(1, "Icon", icon);
                text.AddComponentParameter(2, "Color", color);
                text.AddComponentParameter(3, "Size", Size.Small);
                text.CloseComponent();
                text.AddContent(4, " ");
                text.AddContent(5, title);
                text.AddContent(6, " (");
                text.AddContent(7, count);
                text.AddContent(8, ")");
            });
        }));
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence+7 for the row wrapper, the checkbox and the details
    /// container.
    /// </summary>
    private void RenderEntryRow(RenderTreeBuilder builder, int sequence, bool accepted, Action<bool> toggle, RenderFragment details)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "d-flex align-center gap-2 py-1");
        builder.OpenComponent<MudCheckBox<bool>>(sequence + 2);
        builder.AddComponentParameter(sequence + 3, "Value", accepted);
        // The callback is created with this component as its receiver, so after toggle runs the
        // dialog re-renders and the button count changes.
        builder.AddComponentParameter(sequence + 4, "ValueChanged", EventCallback.Factory.Create<bool>(this, toggle));
        builder.CloseComponent();
        builder.OpenElement(sequence + 5, "div");
        builder.AddAttribute(sequence + 6, "class", "flex-grow-1");
        builder.AddContent(sequence + 7, details);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Reserves sequence through sequence+3. When cssClass is null, sequence+2 is skipped, and the
    /// ChildContent number stays the same either way.
    /// </summary>
    private static void RenderText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, RenderFragment content)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddComponentParameter(sequence + 1, "Typo", typo);
        if (cssClass is not null) builder.AddComponentParameter(sequence + 2, "Class", cssClass);
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a plain string as a fragment so localized strings and warnings can be passed where
    /// ChildContent is expected.
    /// </summary>
    private static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

    protected override void OnParametersSet()
    {
        // Seeds the selection only while both sets are empty, so later parameter updates keep the
        // user's choices. If the user has cleared every checkbox, the next parameter set selects
        // everything again.
        if (Preview is not null && _acceptedAdded.Count == 0 && _acceptedChanged.Count == 0)
        {
            foreach (var added in Preview.Added) _acceptedAdded.Add(added.TradeName);
            foreach (var changed in Preview.Changed) _acceptedChanged.Add(changed.ExistingEntryId);
        }
    }

    private void ToggleAdded(string tradeName, bool include)
    {
        if (include) _acceptedAdded.Add(tradeName); else _acceptedAdded.Remove(tradeName);
    }

    private void ToggleChanged(Guid existingId, bool include)
    {
        if (include) _acceptedChanged.Add(existingId); else _acceptedChanged.Remove(existingId);
    }

    /// <summary>
    /// Assumes the dialog is shown through the dialog service, which supplies the cascaded
    /// instance. Otherwise the null-forgiving access throws.
    /// </summary>
    private void Cancel() => Dialog!.Cancel();

    private async Task ApplyAsync()
    {
        _applying = true;
        try
        {
            // ToList copies the current keys, so the request does not depend on the sets changing
            // during the await.
            var status = await Api.ApplyMedicationPlanScanAsync(new BmpScanApplyRequestDto(
                Payload,
                _acceptedAdded.ToList(),
                _acceptedChanged.ToList()));
            // A null status counts as failure: an error snackbar is shown and the dialog stays
            // open with the selection unchanged.
            if (status is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            Snackbar.Add(L["Applied"], Severity.Success);
            // The dialog closes with true only after a non-null status, so the caller can tell
            // success from cancellation.
            Dialog!.Close(DialogResult.Ok(true));
        }
        finally
        {
            // Runs on success, on null status and on an exception, so the button is enabled again.
            // An exception still propagates to the caller.
            _applying = false;
        }
    }

    /// <summary>
    /// Free text, if not blank, replaces the four time slots. Otherwise a missing slot prints as 0.
    /// For example, morning "1", noon null, evening "1/2", night null and unit "St" give "1 – 0 –
    /// 1/2 – 0 St".
    /// </summary>
    private static string DosageDisplay(BmpScanEntryDto e)
    {
        if (!string.IsNullOrWhiteSpace(e.DosageFreeText)) return e.DosageFreeText!;
        var m = e.DosageMorning ?? "0";
        var n = e.DosageNoon ?? "0";
        var ev = e.DosageEvening ?? "0";
        var ni = e.DosageNight ?? "0";
        var unit = string.IsNullOrEmpty(e.UnitCode) ? "" : " " + e.UnitCode;
        return $"{m} – {n} – {ev} – {ni}{unit}";
    }

    /// <summary>
    /// Uses the same formatting for stored entries, so the Before and After lines of a change can
    /// be compared field by field.
    /// </summary>
    private static string DosageDisplay(MedicationPlanEntryDto e)
    {
        if (!string.IsNullOrWhiteSpace(e.DosageFreeText)) return e.DosageFreeText!;
        var m = e.DosageMorning ?? "0";
        var n = e.DosageNoon ?? "0";
        var ev = e.DosageEvening ?? "0";
        var ni = e.DosageNight ?? "0";
        var unit = string.IsNullOrEmpty(e.UnitCode) ? "" : " " + e.UnitCode;
        return $"{m} – {n} – {ev} – {ni}{unit}";
    }

    /// <summary>
    /// Known sections map to localized labels. Any other value falls back to the enum member's
    /// name.
    /// </summary>
    private string SectionLabel(Cyvidex.Domain.Enums.BmpSection s) => s switch
    {
        Cyvidex.Domain.Enums.BmpSection.Dauer => L["SectionDauer"],
        Cyvidex.Domain.Enums.BmpSection.Bedarf => L["SectionBedarf"],
        Cyvidex.Domain.Enums.BmpSection.Temporaer => L["SectionTemporaer"],
        _ => s.ToString(),
    };
}
