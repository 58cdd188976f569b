/*
 * Where a glucose reading came from: Manual at zero, and one device source at one.
 */
namespace Cyvidex.Domain.Enums;

public enum GlucoseSource
{
    Manual,
    FreeStyleLibre3,
}
