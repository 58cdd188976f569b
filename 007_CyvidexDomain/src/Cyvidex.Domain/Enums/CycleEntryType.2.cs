/*
 * Menstrual cycle entry kinds, implicitly numbered from MenstruationFlow at zero.
 */
namespace Cyvidex.Domain.Enums;

public enum CycleEntryType
{
    MenstruationFlow,
    MenstruationPeriod,
    OvulationTest,
    CervicalMucus,
    IntermenstrualBleeding,
    SexualActivity,
}
