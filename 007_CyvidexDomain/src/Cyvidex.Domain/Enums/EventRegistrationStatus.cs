/*
 * Event registration states: Registered 0, Waitlisted 1, Cancelled 2.
 */
namespace Cyvidex.Domain.Enums;

public enum EventRegistrationStatus
{
    Registered,
    Waitlisted,
    Cancelled,
}
