/*
 * Credential states with fixed numbers, Active being the zero default.
 */
namespace Cyvidex.Domain.Enums;

public enum AccessCredentialStatus
{
    Active = 0,
    Revoked = 1,
    Lost = 2,
}
