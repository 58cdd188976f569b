/*
 * Names which platform health store a client reads from, with None for no store.
 */
namespace Cyvidex.DeviceHealth;

public enum HealthStoreKind
{
    None,
    HealthConnect,
    HealthKit,
}
