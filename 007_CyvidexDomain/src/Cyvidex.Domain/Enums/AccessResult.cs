/*
 * Outcome of an access attempt, with Granted at zero and Denied at one.
 */
namespace Cyvidex.Domain.Enums;

public enum AccessResult
{
    Granted = 0,
    Denied = 1,
}
