/*
 * Glucose units: MgPerDl is zero and MmolPerL is one.
 */
namespace Cyvidex.Domain.Enums;

public enum GlucoseUnit
{
    MgPerDl,
    MmolPerL,
}
