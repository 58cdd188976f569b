/*
 * Device classes, with Unknown as the zero default value.
 */
namespace Cyvidex.Domain.Entities;

public enum DeviceType
{
    Unknown,
    Desktop,
    Mobile,
    Tablet,
}
