/*
 * Credential types with fixed values: NfcCard is 0 and Pin is 1.
 */
namespace Cyvidex.Domain.Enums;

public enum AccessCredentialType
{
    NfcCard = 0,
    Pin = 1,
}
