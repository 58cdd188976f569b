using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Models;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Booking;

/// <summary>
/// Booking wizard step for choosing the time. A date picker (today onward)
/// feeds a list of free slots fetched from the organisation's availability for
/// the booking's lines; choosing a slot stores its start on the draft.
/// </summary>
public class TimeStep : ComponentBase
{
    /// <summary>The organisation whose availability the slot fetch is scoped to.</summary>
    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    /// <summary>The in-progress booking — its date and chosen slot are the
    /// step's state.</summary>
    [Parameter, EditorRequired] public BookingDraft Draft { get; set; } = default!;

    /// <summary>Fires when the chosen slot changes (or the date does, clearing a
    /// now-stale choice).</summary>
    [Parameter] public EventCallback OnChanged { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private readonly List<OpenTimeDto> _slots = [];
    private bool _loading;
    private DateTime? _pickerDate;

    /// <summary>
    /// The three parts of a day a slot list is shaped by (only a part with ≥1
    /// slot renders), pairing each part with its heading localization key.
    /// </summary>
    private static readonly (DayPart Part, string LabelKey)[] PartsOfDay =
    [
        (DayPart.Morning, "TimeMorning"), (DayPart.Afternoon, "TimeAfternoon"),
        (DayPart.Evening, "TimeEvening"),
    ];

    /// <summary>Which part of the day a start lands in, in the local clock.</summary>
    private enum DayPart { Morning, Afternoon, Evening }

    private static DayPart PartOf(DateTimeOffset start) => start.ToLocalTime().Hour switch
    {
        < 12 => DayPart.Morning,
        < 17 => DayPart.Afternoon,
        _ => DayPart.Evening,
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(4, CL["TimeChooseTime"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenComponent<MudDatePicker>(6);
        builder.AddComponentParameter(7, "Label", CL["TimeDate"].Value);
        builder.AddComponentParameter(8, "Date", _pickerDate);
        builder.AddComponentParameter(9, "DateChanged",
            EventCallback.Factory.Create<DateTime?>(this, OnDateChangedAsync));
        builder.AddComponentParameter(10, "MinDate", (DateTime?)DateTime.Today);
        builder.AddComponentParameter(11, "Variant", Variant.Outlined);
        builder.AddComponentParameter(12, "Class", "mb-3");
        builder.AddComponentParameter(13, "data-testid", "time-date");
        builder.CloseComponent();

        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(14);
            builder.AddComponentParameter(15, "Indeterminate", true);
            builder.AddComponentParameter(16, "Color", Color.Primary);
            builder.AddComponentParameter(17, "Class", "mb-3");
            builder.CloseComponent();
            return;
        }

        if (_slots.Count == 0)
        {
            builder.OpenComponent<MudAlert>(18);
            builder.AddComponentParameter(19, "Severity", Severity.Info);
            builder.AddComponentParameter(20, "data-testid", "time-empty");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(b => b.AddContent(22, CL["TimeNoneAvailable"].Value)));
            builder.CloseComponent();
            return;
        }

        foreach (var part in PartsOfDay)
        {
            var inPart = _slots.Where(s => PartOf(s.StartsAt) == part.Part).ToList();
            if (inPart.Count == 0) continue;

            builder.OpenComponent<MudText>(23);
            builder.AddComponentParameter(24, "Typo", Typo.subtitle2);
            builder.AddComponentParameter(25, "Class", "mt-3 mb-1");
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(b => b.AddContent(27, CL[part.LabelKey].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(28, "\r\n        ");

            builder.OpenComponent<MudChipSet<DateTimeOffset>>(29);
            builder.AddComponentParameter(30, "SelectionMode", SelectionMode.SingleSelection);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(chips =>
            {
                foreach (var slot in inPart)
                {
                    chips.OpenComponent<MudChip<DateTimeOffset>>(32);
                    chips.AddComponentParameter(33, "Value", slot.StartsAt);
                    chips.AddComponentParameter(34, "Color",
                        (Color?)(Draft.ChosenStartsAt == slot.StartsAt ? Color.Primary : Color.Default));
                    chips.AddComponentParameter(35, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectSlot(slot)));
                    chips.AddComponentParameter(36, "data-testid", "booking-slot");
                    chips.AddAttribute(37, "ChildContent",
                        (RenderFragment)(c => c.AddContent(38, slot.StartsAt.ToLocalTime().ToString("HH:mm"))));
                    chips.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Picker bound to the state's date.
        _pickerDate = Draft.Date.ToDateTime(TimeOnly.MinValue);
        await LoadAsync();
    }

    private async Task OnDateChangedAsync(DateTime? date)
    {
        if (date is null) return;                      // picker cleared — no churn
        _pickerDate = date;
        Draft.Date = DateOnly.FromDateTime(date.Value);
        Draft.ChosenStartsAt = null;                   // a new day, a fresh choice
        await LoadAsync();
        await OnChanged.InvokeAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        _slots.Clear();
        var request = new AvailabilityRequestDto(Draft.Date,
            Draft.GranularityMinutes,
            Draft.Lines.Select(l =>
                new AvailabilityItemDto(l.BookableServiceId, l.AddOnIds, l.StaffUserId)).ToList());
        try
        {
            _slots.AddRange(await Api.GetAvailabilityAsync(OrgId, request));
        }
        catch (Exception)
        {
            _slots.Clear();                            // fetch failed — show no slots
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>Choosing a slot stores its start and raises OnChanged.</summary>
    public void SelectSlot(OpenTimeDto slot)
    {
        Draft.ChosenStartsAt = slot.StartsAt;
        OnChanged.InvokeAsync();
    }
}
