/*
 * Drives the service-selection step of a booking by editing the shared BookingDraft's cart lines
 * directly. Toggling a service or an add-on adds or removes it, clears the chosen start time and
 * raises OnChanged so the parent can react. Duration and price totals are recomputed from the
 * draft lines on every read. Each line's service is looked up in Services, and a line whose
 * service is not listed counts as zero.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Models;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Booking;

public partial class ServiceCartStep
{
    /// <summary>Step 1 — services the client can add to the cart, multiselect.</summary>
    [Parameter, EditorRequired]
    public IReadOnlyList<BookableServiceDto> Services { get; set; } = Array.Empty<BookableServiceDto>();

    [Parameter, EditorRequired]
    public Guid OrgId { get; set; }

    [Parameter, EditorRequired]
    public BookingDraft Draft { get; set; } = default!;

    [Parameter]
    public EventCallback OnChanged { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    public bool CanAdvance => Draft.Lines.Count > 0;

    /// <summary>
    /// The currency comes from the first listed service only, and falls back to "EUR" when Services
    /// is empty.
    /// </summary>
    private string Currency => Services.FirstOrDefault()?.Currency ?? "EUR";

    public int TotalDurationMinutes => Draft.Lines.Sum(l => DurationOf(l));

    public long TotalPriceCents => Draft.Lines.Sum(l => PriceOf(l));

    private int DurationOf(BookingCartLine line)
    {
        var svc = Services.FirstOrDefault(s => s.Id == line.BookableServiceId);
        if (svc is null) return 0;
        // A service with a 60-minute base and selected add-ons of 15 and 10 minutes gives 85.
        // Add-ons listed on the line but not offered by the service are ignored.
        return svc.BaseDurationMinutes + svc.AddOns
            .Where(a => line.AddOnIds.Contains(a.Id))
            .Sum(a => a.AdditionalDurationMinutes);
    }

    private long PriceOf(BookingCartLine line)
    {
        var svc = Services.FirstOrDefault(s => s.Id == line.BookableServiceId);
        if (svc is null) return 0;
        // This is computed the same way as duration: a 4500-cent service with one 1000-cent add-on
        // gives 5500 cents.
        return svc.PriceCents + svc.AddOns
            .Where(a => line.AddOnIds.Contains(a.Id))
            .Sum(a => a.AdditionalPriceCents);
    }

    public void ToggleService(BookableServiceDto svc)
    {
        // A service has at most one line in the cart, so selecting it again removes that line
        // together with any add-ons chosen on it.
        var existing = Draft.Lines.FirstOrDefault(l => l.BookableServiceId == svc.Id);
        if (existing is not null)
        {
            Draft.Lines.Remove(existing);
        }
        else
        {
            Draft.Lines.Add(new BookingCartLine
            {
                BookableServiceId = svc.Id,
                ServiceName = svc.Name,
            });
        }

        // A cart change alters the total duration, so a previously picked slot may no longer fit
        // and is cleared.
        Draft.ChosenStartsAt = null;
        OnChanged.InvokeAsync();
    }

    public void ToggleAddOn(BookingCartLine line, Guid addOnId)
    {
        // HashSet-style Remove returns false when the id was absent, and in that case the id is
        // added, which makes this a toggle.
        if (!line.AddOnIds.Remove(addOnId))
        {
            line.AddOnIds.Add(addOnId);
        }

        Draft.ChosenStartsAt = null;
        OnChanged.InvokeAsync();
    }

    private static string FormatAmount(long cents, string currency)
    {
        var symbol = currency switch { "EUR" => "€", "USD" => "$", "GBP" => "£", _ => currency + " " };
        // Cents are divided as a decimal, so 12345 becomes 123.45 and is shown with two decimals
        // in the current culture's number format.
        return $"{symbol}{cents / 100m:N2}";
    }
}
