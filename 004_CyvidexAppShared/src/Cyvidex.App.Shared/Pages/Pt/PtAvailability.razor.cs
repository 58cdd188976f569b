/*
 * Lets an admin choose one of the active gym's PT trainers and edit that trainer's weekly open
 * hours in a seven-row table, then save them through the API. On init the trainer list is fetched
 * once, the first trainer is preselected, and LoadRowsAsync builds the rows from that trainer's
 * stored hours. Changing the selection rebuilds the rows, which drops any unsaved edits. Table
 * inputs write straight into the shared DayRow objects, and SaveAsync turns the open rows into
 * intervals for the API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;
using CommonResource = Cyvidex.App.Shared.Resources.Common;
using Cyvidex.Shared.Dtos;
using MudBlazor;

namespace Cyvidex.App.Shared.Pages.Pt;

/// <summary>
/// PT weekly availability editor: pick one of the active gym's PT
/// trainers and edit their open hours per weekday (minutes from
/// midnight). Gated by PtAdminGuard.
/// </summary>
[Route("/pt/availability")]
public class PtAvailability : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IStringLocalizer<CommonResource> CL { get; set; } = default!;

    /// <summary>
    /// Filled once in OnInitializedAsync and only read afterwards, as the options of the trainer
    /// dropdown.
    /// </summary>
    private readonly List<PtTrainerDto> _trainers = new();
    /// <summary>
    /// Replaced with a new list on every load rather than mutated, so the table gets fresh rows
    /// after a trainer switch.
    /// </summary>
    private List<DayRow> _rows = new();
    /// <summary>
    /// Null means no trainer is selected; the editor then shows only the dropdown, and SaveAsync
    /// does nothing.
    /// </summary>
    private Guid? _trainerId;

    protected override async Task OnInitializedAsync()
    {
        // With no active gym the list stays empty, _trainerId becomes null, and the page shows an
        // empty dropdown.
        if (GymState.ActiveGymId is { } orgId)
        {
            _trainers.AddRange(await Api.GetPtTrainersAsync(orgId));
        }

        // Preselects the first trainer the API returned so the table fills without a click.
        _trainerId = _trainers.Count > 0 ? _trainers[0].TrainerUserId : null;
        await LoadRowsAsync();
    }

    private async Task OnTrainerChanged(Guid? id)
    {
        _trainerId = id;
        await LoadRowsAsync();
    }

    private async Task LoadRowsAsync()
    {
        // Seven closed rows with indexes 0–6 come first, so a weekday the API returns no hours for
        // stays closed with the default times.
        _rows = Enumerable.Range(0, 7).Select(d => new DayRow { DayOfWeek = d }).ToList();

        if (GymState.ActiveGymId is { } orgId && _trainerId is { } tid)
        {
            foreach (var h in await Api.GetPtWorkingHoursAsync(orgId, tid))
            {
                // The returned DayOfWeek is used directly as a list index, so it must be 0–6 or
                // this throws. If a day appears twice, the later entry overwrites the earlier one,
                // so each row holds at most one interval.
                var row = _rows[h.DayOfWeek];
                row.Open = true;
                row.StartMinutes = h.StartMinutes;
                row.EndMinutes = h.EndMinutes;
            }
        }

        // Requests a re-render because the rows list was swapped for a new one.
        StateHasChanged();
    }

    private async Task SaveAsync()
    {
        // Without an active gym or a selected trainer nothing is sent and no snackbar appears.
        if (GymState.ActiveGymId is not { } orgId || _trainerId is not { } tid)
        {
            return;
        }

        // Closed rows and rows whose end is not after their start are left out. Monday open at
        // 540–540 is therefore saved as closed, while Monday at 540–1020 becomes (1, 540, 1020).
        // If every day is closed, an empty list is sent.
        var intervals = _rows.Where(r => r.Open && r.EndMinutes > r.StartMinutes)
            .Select(r => new PtTrainerWorkingHoursDto(r.DayOfWeek, r.StartMinutes, r.EndMinutes))
            .ToList();

        // Success comes back as a bool and is shown only as a localized snackbar; the rows are not
        // reloaded afterwards.
        if (await Api.SetPtWorkingHoursAsync(orgId, tid, intervals))
        {
            Snackbar.Add(CL["PtAvailabilitySaved"], Severity.Success);
        }
        else
        {
            Snackbar.Add(CL["PtAvailabilitySaveFailed"], Severity.Error);
        }
    }

    /// <summary>
    /// Index 0 is Sunday, matching the 0–6 row indexes; any other value throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static string DayName(int dow) =>
        new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" }[dow];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are literals kept distinct across this builder and every nested
        // fragment. Blazor diffs frames by them, so new frames should take unused numbers instead
        // of shifting existing ones.
        builder.OpenComponent<PtAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            guard.AddComponentParameter(3, "Title", (string)CL["Availability"]);
            // Passing RenderEditor as the fragment means it runs on each render and reads the
            // current _trainerId and _rows.
            guard.AddAttribute(4, "ChildContent", (RenderFragment)RenderEditor);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderEditor(RenderTreeBuilder editor)
    {
        editor.OpenComponent<MudSelect<Guid?>>(5);
        editor.AddComponentParameter(6, "Label", (string)CL["PtTrainer"]);
        editor.AddComponentParameter(7, "Value", _trainerId);
        editor.AddComponentParameter(8, "Dense", true);
        editor.AddComponentParameter(9, "Class", "mb-4");
        // Picking a trainer calls OnTrainerChanged, which reloads the rows. Binding the callback
        // to this page makes the page re-render afterwards.
        editor.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnTrainerChanged));
        editor.AddComponentParameter(11, "data-testid", "pt-availability-trainer");
        editor.AddAttribute(12, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var t in _trainers)
            {
                items.OpenComponent<MudSelectItem<Guid?>>(13);
                // Cast to Guid? so the item value type matches the select's value type.
                items.AddComponentParameter(14, "Value", (Guid?)t.TrainerUserId);
                items.AddAttribute(15, "ChildContent", (RenderFragment)(item => item.AddContent(16, t.DisplayName)));
                items.CloseComponent();
            }
        }));
        editor.CloseComponent();

        // With no trainer there are no hours to edit, so the table and the Save button are
        // skipped.
        if (_trainerId is null)
        {
            return;
        }

        editor.OpenComponent<MudTable<DayRow>>(17);
        editor.AddComponentParameter(18, "Items", (IEnumerable<DayRow>)_rows);
        editor.AddComponentParameter(19, "Dense", true);
        editor.AddComponentParameter(20, "Elevation", 2);
        editor.AddAttribute(21, "HeaderContent", (RenderFragment)(header =>
        {
            header.OpenComponent<MudTh>(22);
            header.AddAttribute(23, "ChildContent", (RenderFragment)(th => th.AddContent(24, (string)CL["PtColumnDay"])));
            header.CloseComponent();
            header.OpenComponent<MudTh>(25);
            header.AddAttribute(26, "ChildContent", (RenderFragment)(th => th.AddContent(27, (string)CL["PtColumnOpen"])));
            header.CloseComponent();
            header.OpenComponent<MudTh>(28);
            header.AddAttribute(29, "ChildContent", (RenderFragment)(th => th.AddContent(30, (string)CL["PtColumnStartMin"])));
            header.CloseComponent();
            header.OpenComponent<MudTh>(31);
            header.AddAttribute(32, "ChildContent", (RenderFragment)(th => th.AddContent(33, (string)CL["PtColumnEndMin"])));
            header.CloseComponent();
        }));
        editor.AddAttribute(34, "RowTemplate", (RenderFragment<DayRow>)(row => cells =>
        {
            cells.OpenComponent<MudTd>(35);
            cells.AddAttribute(36, "ChildContent", (RenderFragment)(td => td.AddContent(37, DayName(row.DayOfWeek))));
            cells.CloseComponent();

            cells.OpenComponent<MudTd>(38);
            cells.AddAttribute(39, "ChildContent", (RenderFragment)(td =>
            {
                td.OpenComponent<MudCheckBox<bool>>(40);
                td.AddComponentParameter(41, "Value", row.Open);
                // Mutates the row object held in _rows directly. Because the callback is bound to
                // this page, the page re-renders and the time fields' Disabled state follows the
                // checkbox.
                td.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => row.Open = v));
                td.CloseComponent();
            }));
            cells.CloseComponent();

            cells.OpenComponent<MudTd>(43);
            cells.AddAttribute(44, "ChildContent", (RenderFragment)(td =>
            {
                td.OpenComponent<MudNumericField<int>>(45);
                // 0–1440 covers midnight to the end of the day in minutes (24 × 60).
                td.AddComponentParameter(46, "Min", 0);
                td.AddComponentParameter(47, "Max", 1440);
                // Closed rows keep their numbers but can't be edited, and SaveAsync ignores them.
                td.AddComponentParameter(48, "Disabled", !row.Open);
                td.AddComponentParameter(49, "Value", row.StartMinutes);
                td.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<int>(this, v => row.StartMinutes = v));
                td.CloseComponent();
            }));
            cells.CloseComponent();

            cells.OpenComponent<MudTd>(51);
            cells.AddAttribute(52, "ChildContent", (RenderFragment)(td =>
            {
                td.OpenComponent<MudNumericField<int>>(53);
                td.AddComponentParameter(54, "Min", 0);
                td.AddComponentParameter(55, "Max", 1440);
                td.AddComponentParameter(56, "Disabled", !row.Open);
                td.AddComponentParameter(57, "Value", row.EndMinutes);
                td.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<int>(this, v => row.EndMinutes = v));
                td.CloseComponent();
            }));
            cells.CloseComponent();
        }));
        editor.CloseComponent();

        editor.OpenComponent<MudButton>(59);
        editor.AddComponentParameter(60, "Class", "mt-4");
        editor.AddComponentParameter(61, "Variant", Variant.Filled);
        editor.AddComponentParameter(62, "Color", Color.Primary);
        editor.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        editor.AddComponentParameter(64, "data-testid", "pt-availability-save");
        editor.AddAttribute(65, "ChildContent", (RenderFragment)(button => button.AddContent(66, (string)CL["Save"])));
        editor.CloseComponent();
    }

    // Mutable table row: MudNumericField two-way binds need a settable
    // position, so the fixed weekday index lives in DayOfWeek.
    // Fresh-open default is a 09:00–17:00 shift; the editable numeric
    // fields let anyone override per day.
    private sealed class DayRow
    {
        /// <summary>
        /// Indexes both _rows and DayName's array; it is set once when the row is created.
        /// </summary>
        public int DayOfWeek;
        public bool Open;
        /// <summary>
        /// 540 and 1020 minutes from midnight.
        /// </summary>
        public int StartMinutes = 9 * 60;
        public int EndMinutes = 17 * 60;
    }
}
