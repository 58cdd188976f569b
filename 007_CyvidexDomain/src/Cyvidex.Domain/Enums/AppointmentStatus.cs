namespace Cyvidex.Domain.Enums;

/// <summary>
/// Appointment states with implicit values, where Pending comes last and equals five.
/// </summary>
public enum AppointmentStatus
{
    Scheduled,
    CheckedIn,
    Completed,
    Cancelled,
    NoShow,
    Pending,
}
