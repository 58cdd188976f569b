/*
 * Lets the current user find open personal-training slots for a chosen trainer, duration and date
 * in the active gym, and book one of them. The markup is built by hand in BuildRenderTree. On
 * start it loads the gym's trainers and preselects the first. The find button runs LoadSlotsAsync,
 * which fetches the slots and records the trainer, date and duration it searched with. Each slot
 * chip runs BookAsync, which books against that record rather than the live filters, then reloads
 * the slots and raises OnBooked on success.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Pt;

public class PtBookingView : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

    /// <summary>
    /// Raised only after a successful booking, once the slot list has been reloaded.
    /// </summary>
    [Parameter] public EventCallback OnBooked { get; set; }

    private readonly List<PtTrainerDto> _trainers = [];
    private readonly List<DateTimeOffset> _slots = [];
    private Guid? _trainerId;
    /// <summary>
    /// Starts at 60 minutes, one of the three choices (30, 45, 60) that the duration select offers.
    /// </summary>
    private int _duration = 60;
    /// <summary>
    /// Defaults to today's local date. A null date keeps the find button disabled.
    /// </summary>
    private DateTime? _date = DateTime.Today;
    private bool _loadingSlots;
    /// <summary>
    /// Separates "not searched yet" from "searched and found nothing", so the empty-result message
    /// appears only after a search.
    /// </summary>
    private bool _searched;
    /// <summary>
    /// These three fields are written together only after a fetch completes. BookAsync reads them,
    /// so changing the filters after a search does not change what a chip books. They hold defaults
    /// until the first search, but no chips exist before then.
    /// </summary>
    private Guid? _slotsTrainerId;
    private DateOnly _slotsDate;
    private int _slotsDuration;

    /// <summary>
    /// Without an active gym, only an info alert renders. Otherwise the filters render, followed by
    /// at most one of: the progress bar, the no-slots message or the slot chips. Each sequence
    /// number is a fixed literal tied to its position, which Blazor's diffing relies on.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ActiveGym.ActiveGymId is null)
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddComponentParameter(1, "Severity", Severity.Info);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(b => b.AddContent(3, CL["PtSelectStudio"].Value)));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudGrid>(4);
        builder.AddComponentParameter(5, "Spacing", 3);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildFilters);
        builder.CloseComponent();

        // While loading, the list below is skipped. _slots has already been cleared at this point
        // anyway.
        if (_loadingSlots)
        {
            builder.OpenComponent<MudProgressLinear>(7);
            builder.AddComponentParameter(8, "Indeterminate", true);
            builder.AddComponentParameter(9, "Color", Color.Primary);
            builder.AddComponentParameter(10, "Class", "mt-4");
            builder.CloseComponent();
            return;
        }

        if (_searched && _slots.Count == 0)
        {
            builder.OpenComponent<MudText>(11);
            builder.AddComponentParameter(12, "Typo", Typo.body2);
            builder.AddComponentParameter(13, "Class", "mud-text-secondary mt-4");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(b => b.AddContent(15, CL["PtNoOpenSlots"].Value)));
            builder.CloseComponent();
            return;
        }

        if (_slots.Count > 0)
        {
            builder.OpenComponent<MudText>(16);
            builder.AddComponentParameter(17, "Typo", Typo.subtitle2);
            builder.AddComponentParameter(18, "Class", "mt-4 mb-2");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(b => b.AddContent(20, CL["PtOpenSlots"].Value)));
            builder.CloseComponent();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex flex-wrap gap-2");
            foreach (var slot in _slots)
            {
                builder.OpenComponent<MudChip<DateTimeOffset>>(23);
                builder.AddComponentParameter(24, "Color", (Color?)Color.Primary);
                builder.AddComponentParameter(25, "Variant", (Variant?)Variant.Outlined);
                // foreach gives each iteration its own slot variable, so each chip's handler books
                // its own time.
                builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BookAsync(slot)));
                builder.AddComponentParameter(27, "data-testid", "pt-book-slot");
                // Shows the slot in the browser's local time. For example, 14:30 UTC appears as
                // 16:30 in a UTC+2 zone.
                builder.AddAttribute(28, "ChildContent", (RenderFragment)(b => b.AddContent(29, slot.ToLocalTime().ToString("HH:mm"))));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Renders four grid items into the MudGrid: trainer select, duration select, date picker and
    /// find button. Its sequence numbers restart at 0 because it is a separate fragment.
    /// </summary>
    private void BuildFilters(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", 4);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudSelect<Guid?>>(5);
            b.AddComponentParameter(6, "Label", CL["PtTrainer"].Value);
            b.AddComponentParameter(7, "Dense", true);
            b.AddComponentParameter(8, "data-testid", "pt-book-trainer");
            b.AddComponentParameter(9, "Value", _trainerId);
            // Only stores the choice. The slots are not refetched until the find button is pressed
            // again.
            b.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => _trainerId = value));
            b.AddAttribute(11, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var t in _trainers)
                {
                    items.OpenComponent<MudSelectItem<Guid?>>(12);
                    items.AddComponentParameter(13, "Value", (Guid?)t.TrainerUserId);
                    items.AddAttribute(14, "ChildContent", (RenderFragment)(c => c.AddContent(15, t.DisplayName)));
                    items.CloseComponent();
                }
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(16);
        builder.AddComponentParameter(17, "xs", 6);
        builder.AddComponentParameter(18, "sm", 3);
        builder.AddComponentParameter(19, "md", 2);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudSelect<int>>(21);
            b.AddComponentParameter(22, "Label", CL["Duration"].Value);
            b.AddComponentParameter(23, "Dense", true);
            b.AddComponentParameter(24, "Value", _duration);
            b.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _duration = value));
            b.AddAttribute(26, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var minutes in new[] { 30, 45, 60 })
                {
                    items.OpenComponent<MudSelectItem<int>>(27);
                    items.AddComponentParameter(28, "Value", minutes);
                    // The minutes value is passed as the format argument of the localized label.
                    items.AddAttribute(29, "ChildContent", (RenderFragment)(c => c.AddContent(30, CL["PtDurationMinutes", minutes].Value)));
                    items.CloseComponent();
                }
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(31);
        builder.AddComponentParameter(32, "xs", 6);
        builder.AddComponentParameter(33, "sm", 3);
        builder.AddComponentParameter(34, "md", 3);
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudDatePicker>(36);
            b.AddComponentParameter(37, "Label", CL["TimeDate"].Value);
            b.AddComponentParameter(38, "Date", _date);
            b.AddComponentParameter(39, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _date = value));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(40);
        builder.AddComponentParameter(41, "xs", 12);
        builder.AddComponentParameter(42, "md", 3);
        builder.AddComponentParameter(43, "Class", "d-flex align-end");
        builder.AddAttribute(44, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudButton>(45);
            b.AddComponentParameter(46, "Variant", Variant.Filled);
            b.AddComponentParameter(47, "Color", Color.Primary);
            b.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadSlotsAsync));
            // Mirrors the guard in LoadSlotsAsync, so the button cannot fire without a trainer and
            // a date.
            b.AddComponentParameter(49, "Disabled", _trainerId is null || _date is null);
            b.AddComponentParameter(50, "data-testid", "pt-book-find");
            b.AddAttribute(51, "ChildContent", (RenderFragment)(c => c.AddContent(52, CL["PtFindSlots"].Value)));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // With no active gym, the trainer list stays empty and the alert branch renders instead.
        if (ActiveGym.ActiveGymId is { } org)
            _trainers.AddRange(await Api.GetPtTrainersAsync(org));
        // ??= keeps a trainer that is already set. Otherwise it picks the first trainer, or null
        // when the gym has none.
        _trainerId ??= _trainers.Count > 0 ? _trainers[0].TrainerUserId : null;
    }

    private async Task LoadSlotsAsync()
    {
        // If the gym, trainer or date is missing, it returns without touching any state.
        if (ActiveGym.ActiveGymId is not { } org || _trainerId is not { } trainer || _date is not { } d) return;
        // Blazor renders once the synchronous part of the handler finishes, so this flag and the
        // cleared list show the progress bar during the await below.
        _loadingSlots = true;
        _slots.Clear();
        // Only the calendar date of the picker value is sent. Any time part is dropped.
        var date = DateOnly.FromDateTime(d);
        // Copied so the recorded duration matches the one actually sent, even if the select
        // changes during the await.
        var duration = _duration;
        // The same literal 15 is also placed in BookAsync's request.
        _slots.AddRange(await Api.GetPtOpenSlotsAsync(org, trainer, date, duration, 15));
        // Recorded only after the fetch returns, so BookAsync always pairs a slot with the search
        // that produced it.
        _slotsTrainerId = trainer;
        _slotsDate = date;
        _slotsDuration = duration;
        _searched = true;
        _loadingSlots = false;
    }

    private async Task BookAsync(DateTimeOffset slot)
    {
        // Requires a completed search, since the trainer comes from the recorded search, not the
        // select.
        if (ActiveGym.ActiveGymId is not { } orgId || _slotsTrainerId is not { } trainer) return;
        // May be Guid.Empty when no profile is available (see ResolveMeId).
        var me = await ResolveMeId();
        var req = new BookPtSessionRequestDto(trainer, me, _slotsDate, slot, _slotsDuration, 15, null, null);
        var result = await Api.BookPtSessionAsync(orgId, req);
        // A null result is treated as the slot already being taken. The user is warned and the
        // list is refreshed.
        if (result is null)
        {
            Snackbar.Add(CL["PtSlotTaken"], Severity.Warning);
            await LoadSlotsAsync();
            return;
        }
        Snackbar.Add(CL["PtSessionBooked"], Severity.Success);
        // The reload uses the current filter values, so if they changed since the search, the list
        // shows the new choice.
        await LoadSlotsAsync();
        // The callback is raised only when a parent supplied one, and only after the list has been
        // refreshed.
        if (OnBooked.HasDelegate) await OnBooked.InvokeAsync();
    }

    /// <summary>
    /// Returns Guid.Empty when GetMeAsync yields null.
    /// </summary>
    private async Task<Guid> ResolveMeId()
    {
        var me = await Me.GetMeAsync();
        return me?.User.Id ?? Guid.Empty;
    }
}
