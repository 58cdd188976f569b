using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cyvidex.App.Shared.Models;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Booking;

/// <summary>
/// Booking Step 3 — the confirm screen. Summarises the reservation about to be placed
/// (services, the practitioner picked per service, the payable total, the chosen slot
/// and an optional note), then submits the whole cart in ONE
/// <see cref="ICyvidexApiClient.BookAppointmentAsync"/> call — so every service lands in
/// a single appointment. Each line already carries its staff pick, so no separate
/// assignment call is needed.
///
/// <para>A <c>null</c> result means the slot was taken between quote and confirm;
/// the parent is told through <see cref="OnConflict"/> and a notice is shown rather than
/// a bare failure.</para>
/// </summary>
public class ConfirmStep : ComponentBase
{
    /// <summary>The org being booked into.</summary>
    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    /// <summary>The customer the reservation is placed for.</summary>
    [Parameter, EditorRequired] public Guid CustomerUserId { get; set; }

    /// <summary>The shared booking cart — the services, the chosen slot and the note.</summary>
    [Parameter, EditorRequired] public BookingDraft Draft { get; set; } = default!;

    /// <summary>Catalogue rows — used for per-service prices and currency. Empty is safe.</summary>
    [Parameter] public IReadOnlyList<BookableServiceDto> Services { get; set; } = Array.Empty<BookableServiceDto>();

    /// <summary>Fires with the committed appointment once the booking is stored.</summary>
    [Parameter] public EventCallback<AppointmentDto?> OnBooked { get; set; }

    /// <summary>Fires when the slot was taken (null result) so the parent can return the customer to the schedule.</summary>
    [Parameter] public EventCallback OnConflict { get; set; }

    /// <summary>
    /// Per-cart-line "covered by an included entitlement" flags, keyed by line index and
    /// computed against the caller's active membership when Step 3 loads. When the
    /// membership fetch failed or there is no membership, every line is payable.
    /// </summary>
    private readonly Dictionary<int, bool> _coverage = new();
    private MembershipSummaryDto? _summary;
    private bool _busy;
    private string? _error;

    /// <summary>The membership's package — surfaced as a "covered by X" breadcrumb per line. Null when no membership is in scope.</summary>
    private string? _packageName;

    /// <summary>
    /// Currency of the payable total, taken from the last payable line; stays "EUR"
    /// until a payable line provides one.
    /// </summary>
    private string _currency = "EUR";

    /// <summary>Total payable in cents — what the customer actually pays after membership coverage. Surfaced as the big headline number on Confirm; the per-line "covered" mark already explains why some lines aren't in this sum.</summary>
    private long _payableCents;

    /// <summary>Number of cart lines covered by an entitlement. Shown under the total so covered lines aren't silently missing from it.</summary>
    private int _includedCount;

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals per source position so the diff can match frames
        // across renders. Keep them constant when editing, and don't compute them.
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, CL["ConfirmTitle"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(6);
        builder.AddComponentParameter(7, "Outlined", true);
        builder.AddComponentParameter(8, "Class", "pa-3 mb-3");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildSummary);
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(56);
        builder.AddComponentParameter(57, "Label", CL["ConfirmNotesOptional"].Value);
        builder.AddComponentParameter(58, "Lines", 2);
        builder.AddComponentParameter(59, "MaxLength", 2000);
        builder.AddComponentParameter(60, "Variant", Variant.Outlined);
        builder.AddComponentParameter(61, "Class", "mb-3");
        builder.AddComponentParameter(62, "data-testid", "confirm-notes");
        builder.AddComponentParameter(63, "Value", Draft.Notes);
        // The note is written straight into the shared Draft, so it survives leaving and returning
        // to this step.
        builder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Draft.Notes = value; }));
        builder.CloseComponent();

        if (_error is not null)
        {
            builder.OpenComponent<MudAlert>(65);
            builder.AddComponentParameter(66, "Severity", Severity.Error);
            builder.AddComponentParameter(67, "Class", "mb-3");
            builder.AddComponentParameter(68, "data-testid", "confirm-error");
            builder.AddAttribute(69, "ChildContent", (RenderFragment)(alert => alert.AddContent(70, _error)));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(71);
        builder.AddComponentParameter(72, "Color", Color.Primary);
        builder.AddComponentParameter(73, "Variant", Variant.Filled);
        // Confirming needs a chosen slot and no submit in progress.
        builder.AddComponentParameter(74, "Disabled", _busy || !Draft.ChosenStartsAt.HasValue);
        builder.AddComponentParameter(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmAsync));
        builder.AddComponentParameter(76, "data-testid", "booking-confirm");
        builder.AddAttribute(77, "ChildContent", (RenderFragment)(button => button.AddContent(78, CL["ConfirmBooking"].Value)));
        builder.CloseComponent();
    }

    /// <summary>The summary card: one row per cart line, the payable total, the included count and the chosen slot.</summary>
    private void BuildSummary(RenderTreeBuilder summary)
    {
        // The Select index must line up with the i used in ComputeCoverage, because _coverage is
        // keyed by that position.
        foreach (var (line, index) in Draft.Lines.Select((l, i) => (l, i)))
        {
            summary.OpenElement(10, "div");
            summary.AddAttribute(11, "class", "mb-2 d-flex justify-space-between align-center");

            summary.OpenElement(12, "div");
            summary.OpenComponent<MudText>(13);
            summary.AddComponentParameter(14, "Typo", Typo.body1);
            summary.AddAttribute(15, "ChildContent", (RenderFragment)(name => name.AddContent(16, line.ServiceName)));
            summary.CloseComponent();
            summary.OpenComponent<MudText>(18);
            summary.AddComponentParameter(19, "Typo", Typo.caption);
            summary.AddComponentParameter(20, "Class", "mud-text-secondary");
            summary.AddAttribute(21, "ChildContent", (RenderFragment)(staff => staff.AddContent(22,
                line.StaffUserId is null
                    ? CL["StaffAnyoneAvailable"].Value
                    : CL["ConfirmSelectedPractitioner"].Value)));
            summary.CloseComponent();
            summary.CloseElement();

            // A line with no coverage entry shows its price, the same as an uncovered one.
            if (_coverage.TryGetValue(index, out var covered) && covered)
            {
                summary.OpenComponent<MudChip<string>>(23);
                summary.AddComponentParameter(24, "Color", (Color?)Color.Success);
                summary.AddComponentParameter(25, "Size", (Size?)Size.Small);
                summary.AddAttribute(26, "ChildContent", (RenderFragment)(chip =>
                {
                    chip.AddContent(27, CL["ConfirmIncluded"].Value);
                    chip.AddContent(28, _packageName is null ? "" : " · " + _packageName);
                }));
                summary.CloseComponent();
            }
            else
            {
                summary.OpenComponent<MudText>(29);
                summary.AddComponentParameter(30, "Typo", Typo.body2);
                summary.AddAttribute(31, "ChildContent", (RenderFragment)(price => price.AddContent(32, FormatAmount(PriceFor(line), CurrencyFor(line)))));
                summary.CloseComponent();
            }

            summary.CloseElement();
        }

        summary.OpenComponent<MudDivider>(33);
        summary.AddComponentParameter(34, "Class", "my-2");
        summary.CloseComponent();

        summary.OpenComponent<MudText>(36);
        summary.AddComponentParameter(37, "Typo", Typo.body2);
        summary.AddAttribute(38, "ChildContent", (RenderFragment)(total =>
        {
            total.OpenElement(39, "b");
            total.AddContent(40, CL["ConfirmPayable"].Value);
            total.CloseElement();
            total.AddContent(41, " ");
            total.AddContent(42, FormatAmount(_payableCents, _currency));
        }));
        summary.CloseComponent();

        if (_includedCount > 0)
        {
            summary.OpenComponent<MudText>(43);
            summary.AddComponentParameter(44, "Typo", Typo.caption);
            summary.AddComponentParameter(45, "Class", "mud-text-secondary");
            summary.AddAttribute(46, "ChildContent", (RenderFragment)(included => included.AddContent(47, CL["ConfirmIncludedByPackage", _includedCount].Value)));
            summary.CloseComponent();
        }

        if (Draft.ChosenStartsAt is { } start)
        {
            summary.OpenComponent<MudDivider>(48);
            summary.AddComponentParameter(49, "Class", "my-2");
            summary.CloseComponent();

            summary.OpenComponent<MudText>(51);
            summary.AddComponentParameter(52, "Typo", Typo.body2);
            // The time is shown in the local zone and the culture of wherever the component runs,
            // and the day and month names follow that culture.
            summary.AddAttribute(53, "ChildContent", (RenderFragment)(slot => slot.AddContent(54, start.ToLocalTime().ToString("dddd, dd MMM yyyy · HH:mm"))));
            summary.CloseComponent();
        }
    }

    /// <inheritdoc/>
    /// <remarks>
    /// Pulls the caller's membership ONCE on entering Step 3. Failure is swallowed —
    /// the customer still gets to confirm a booking even if the membership endpoint
    /// hiccups, they just don't see the covered/payable split that turn.
    /// </remarks>
    protected override async Task OnInitializedAsync()
    {
        // Any failure, not just a missing membership, leaves _summary null and every line payable.
        try { _summary = await Api.GetMyMembershipAsync(OrgId); }
        catch { _summary = null; }

        // This runs even when the fetch failed, so the payable total is still filled from
        // catalogue prices.
        ComputeCoverage();
    }

    /// <summary>The catalogue row for a cart line, by service id; null when the service is no longer in the catalogue.</summary>
    private BookableServiceDto? Catalogue(BookingCartLine line) =>
        Services.FirstOrDefault(s => s.Id == line.BookableServiceId);

    /// <summary>Per-cart-line price in cents — the catalogue price, or <c>0</c> when the service is no longer listed or has no price.</summary>
    private long PriceFor(BookingCartLine line) => Catalogue(line)?.PriceCents ?? 0;

    /// <summary>Per-cart-line currency — the catalogue's code, or the cart's fallback currency when the service is no longer listed.</summary>
    private string CurrencyFor(BookingCartLine line) => Catalogue(line)?.Currency ?? _currency;

    /// <summary>
    /// Marks which cart lines are covered by an entitlement.
    ///
    /// <para>Lines are walked in cart order. A line whose service matches an
    /// entitlement's <see cref="MembershipEntitlementSummaryDto.BookableServiceId"/>
    /// uses that entitlement's remaining budget first; otherwise it falls back to the
    /// budget granted for its service category. Each covered line decrements the
    /// budget it used.</para>
    ///
    /// <para>_payableCents only tallies non-covered lines and _includedCount counts the
    /// covered ones. The totals are display only.</para>
    /// </summary>
    private void ComputeCoverage()
    {
        // Everything is reset first so a second run starts from zero instead of adding onto the
        // previous totals.
        _coverage.Clear();
        _payableCents = 0;
        _includedCount = 0;

        // Per-service budget keyed by service id, plus the per-category fallback for
        // package lines that didn't name a specific service. Mixed shapes ok: a package
        // can grant "this exact massage" plus "any 30" side by side.
        var reMaining = new Dictionary<Guid, int>();
        // Category budgets match case-insensitively, so "massage" and "Massage" share one budget.
        var perCategory = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        if (_summary is not null)
        {
            // The package name is only assigned when a summary exists, so with no membership the
            // chip shows no package suffix.
            _packageName = _summary.PackageName;
            foreach (var entitlement in _summary.Entitlements)
            {
                // A later entitlement for the same service id or category replaces the earlier
                // budget rather than adding to it.
                if (entitlement.BookableServiceId is Guid svcId)
                    reMaining[svcId] = entitlement.Remaining;
                else if (entitlement.ServiceCategory is { } cat)
                    perCategory[cat] = entitlement.Remaining;
            }
        }

        // Coverage is keyed by cart position and computed only once, on init. Lines added later
        // have no entry and render as payable.
        for (var i = 0; i < Draft.Lines.Count; i++)
        {
            var line = Draft.Lines[i];
            var service = Catalogue(line);
            var lineCategory = service?.Category;
            var lineCovered = false;

            // A line's own per-service grant wins; otherwise its category's budget is used.
            if (reMaining.TryGetValue(line.BookableServiceId, out var sr) && sr > 0)
            {
                reMaining[line.BookableServiceId] = sr - 1;
                lineCovered = true;
            }
            else if (lineCategory is not null &&
                perCategory.TryGetValue(lineCategory, out var cr) && cr > 0)
            {
                perCategory[lineCategory] = cr - 1;
                lineCovered = true;
            }

            _coverage[i] = lineCovered;
            if (lineCovered) _includedCount++;
            else
            {
                // A line missing from the catalogue adds 0 to the total.
                _payableCents += PriceFor(line);
                // The total carries the currency of the last payable line. A line missing from the
                // catalogue keeps whatever currency is already set.
                _currency = CurrencyFor(line);
            }
        }
    }

    /// <summary>
    /// Formats cents as a human-readable amount for the given currency. Currencies we
    /// don't have an ISO→symbol mapping for fall back to the literal code followed by
    /// a space, which still reads sensibly and is safer than inventing a symbol.
    /// </summary>
    private static string FormatAmount(long cents, string currency)
    {
        // Codes match case-sensitively, so "eur" takes the fallback and prints as "eur 1.00".
        var sym = currency switch
        {
            "EUR" => "€",
            "USD" => "$",
            "GBP" => "£",
            _ => currency + " ",
        };
        // Dividing by 100m keeps exact decimal cents, and N2 uses the current culture. For
        // example, 123456 EUR cents gives "€1,234.56" under en-US.
        return $"{sym}{cents / 100m:N2}";
    }

    /// <summary>
    /// Submits every selected service as one reservation. Each line carries its
    /// practitioner (or null for "anyone available"), so no per-service assignment
    /// call is needed. On a non-null result the parent is told the booking is committed;
    /// a null result means the slot was taken mid-flight, so a notice is shown and the
    /// parent gets the conflict path instead.
    /// </summary>
    public async Task ConfirmAsync()
    {
        // The button is already disabled without a slot, but this method is public, so the guard
        // is repeated here.
        if (Draft.ChosenStartsAt is not { } chosen) return;
        // _busy disables the button for the whole round trip, which stops a second submit while
        // one is in flight.
        _busy = true;
        _error = null;
        try
        {
            var req = new BookAppointmentRequestDto(
                CustomerUserId,
                Draft.Date,
                Draft.GranularityMinutes,
                chosen,
                Draft.Lines
                    .Select(l => new BookAppointmentItemDto(l.BookableServiceId, l.AddOnIds, l.StaffUserId))
                    .ToList(),
                string.IsNullOrWhiteSpace(Draft.Notes) ? null : Draft.Notes);

            // Exceptions from the call are not caught here. The finally block still clears _busy,
            // but _error stays null.
            var result = await Api.BookAppointmentAsync(OrgId, req);
            if (result is null)
            {
                // The notice is set before the parent is told about the conflict, so it is already
                // in place for the re-render the callback triggers.
                _error = CL["ConfirmSlotTaken"];
                await OnConflict.InvokeAsync();
                return;
            }

            await OnBooked.InvokeAsync(result);
        }
        finally { _busy = false; }
    }
}
