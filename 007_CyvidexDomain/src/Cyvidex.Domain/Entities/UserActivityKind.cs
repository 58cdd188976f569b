/*
 * Kinds of recorded user activity, numbered from AppHeartbeat at zero to TreatmentSession at four.
 */
namespace Cyvidex.Domain.Entities;

public enum UserActivityKind
{
    AppHeartbeat,
    WorkoutCompleted,
    AppointmentAttended,
    PtSession,
    TreatmentSession,
}
