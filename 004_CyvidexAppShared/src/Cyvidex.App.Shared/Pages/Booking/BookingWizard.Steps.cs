namespace Cyvidex.App.Shared.Pages.Booking;

public partial class BookingWizard
{
    /// <summary>Whether the current step is complete: services chosen, then (staff is optional) a start time.</summary>
    private bool CanAdvance => _step switch
    {
        0 => Draft.Lines.Count > 0,
        2 => Draft.ChosenStartsAt.HasValue,
        _ => true,
    };
}
