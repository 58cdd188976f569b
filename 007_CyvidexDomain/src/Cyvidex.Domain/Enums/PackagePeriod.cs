/*
 * Package periods, where Monthly is the only member, at zero.
 */
namespace Cyvidex.Domain.Enums;

public enum PackagePeriod
{
    Monthly,
}
