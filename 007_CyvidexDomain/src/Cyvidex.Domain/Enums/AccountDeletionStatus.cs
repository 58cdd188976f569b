/*
 * Account deletion states with fixed numbers: Pending 0, Cancelled 1, Completed 2.
 */
namespace Cyvidex.Domain.Enums;

public enum AccountDeletionStatus
{
    Pending = 0,
    Cancelled = 1,
    Completed = 2,
}
