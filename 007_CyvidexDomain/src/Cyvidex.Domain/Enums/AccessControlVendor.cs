/*
 * Access-control vendors, where TwoN is the only member and the zero default.
 */
namespace Cyvidex.Domain.Enums;

public enum AccessControlVendor
{
    TwoN = 0,
}
