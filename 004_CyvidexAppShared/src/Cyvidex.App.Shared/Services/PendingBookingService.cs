/*
 * Request stores a booking draft and raises BookingRequested; TakePending later collects it.
 */
using Cyvidex.App.Shared.Models;

namespace Cyvidex.App.Shared.Services;

public sealed class PendingBookingService : IPendingBookingService
{
    private readonly object _gate = new();
    private BookingDraft? _pending;

    public event Action<BookingDraft>? BookingRequested;

    public void Request(BookingDraft draft)
    {
        lock (_gate) _pending = draft;
        BookingRequested?.Invoke(draft);
    }

    public BookingDraft? TakePending()
    {
        lock (_gate)
        {
            var d = _pending;
            // Read and clear share one lock, so a draft is handed out once and later calls get
            // null.
            _pending = null;
            return d;
        }
    }
}
