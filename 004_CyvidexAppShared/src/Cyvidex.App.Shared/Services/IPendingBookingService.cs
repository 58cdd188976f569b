/*
 * Contract for posting a BookingDraft and retrieving it, by event or TakePending.
 */
using Cyvidex.App.Shared.Models;

namespace Cyvidex.App.Shared.Services;

public interface IPendingBookingService
{
    void Request(BookingDraft draft);
    BookingDraft TakePending();
    event Action<BookingDraft>? BookingRequested;
}
