/*
 * These are the states of a wellness appointment; Booked is the first value, so it is the default.
 */
namespace Cyvidex.Domain.Enums;

public enum WellnessAppointmentStatus
{
    Booked,
    CheckedIn,
    Completed,
    Cancelled,
    NoShow,
}
