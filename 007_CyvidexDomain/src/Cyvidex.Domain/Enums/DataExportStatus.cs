/*
 * Data export lifecycle states, from Queued at zero to Expired at four.
 */
namespace Cyvidex.Domain.Enums;

public enum DataExportStatus
{
    Queued,
    Building,
    Ready,
    Failed,
    Expired,
}
