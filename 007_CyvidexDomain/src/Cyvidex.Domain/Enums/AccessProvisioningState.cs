/*
 * Provisioning sync states with fixed numbers, Pending being the zero default.
 */
namespace Cyvidex.Domain.Enums;

public enum AccessProvisioningState
{
    Pending = 0,
    Synced = 1,
    Failed = 2,
}
