/*
 * Connectivity states with explicit numbers, Unknown being the zero default.
 */
namespace Cyvidex.Domain.Enums;

public enum AccessConnectivityStatus
{
    Unknown = 0,
    Online = 1,
    Offline = 2,
}
