namespace Cyvidex.App.Shared.Models;

/// <summary>
/// One bookable line in the cart: a catalogue service plus an OPTIONAL specific person and
/// any add-ons. A null <see cref="StaffUserId"/> means "first available".
/// </summary>
public sealed class BookingCartLine
{
    /// <summary>
    /// Init-only: changing the service means a new line, while StaffUserId stays settable to
    /// reassign the person in place.
    /// </summary>
    public required Guid BookableServiceId { get; init; }

    /// <summary>Display only — the booking call re-resolves the duration server-side.</summary>
    public required string ServiceName { get; init; }

    /// <summary>Null = anyone who can do this service has their calendar counted.</summary>
    public Guid? StaffUserId { get; set; }

    /// <summary>
    /// Add-ons that EXTEND this line's own slot. They must join the availability
    /// DURATION too, or the slot you pick is shorter than the service you charge for.
    /// </summary>
    public List<Guid> AddOnIds { get; init; } = [];
}

/// <summary>
/// A basket of services held in memory across the step pages. Not persisted: abandoning
/// the flow loses it.
/// </summary>
public sealed class BookingDraft
{
    /// <summary>
    /// Get-only, so step pages edit this one list in place instead of swapping it.
    /// </summary>
    public List<BookingCartLine> Lines { get; } = [];

    /// <summary>The day the customer is booking; today by default.</summary>
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>Slot granularity in minutes; a quarter hour by default.</summary>
    public int GranularityMinutes { get; set; } = 15;

    /// <summary>The slot chosen at UI-local wall time; null until the customer picks one. Held as
    /// an instant so it submits and displays unambiguously.</summary>
    public DateTimeOffset? ChosenStartsAt { get; set; }

    /// <summary>
    /// Optional free text; null when the customer leaves none.
    /// </summary>
    public string? Notes { get; set; }
}
