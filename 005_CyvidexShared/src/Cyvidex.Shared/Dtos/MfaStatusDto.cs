/*
 * Bundles a list of MFA factors with recovery-code, exemption and identity flags.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record MfaStatusDto(
    IReadOnlyList<MfaFactorDto> Factors,
    bool HasRecoveryCode,
    IReadOnlyList<string> AvailableFactorTypes,
    bool Exempt,
    bool IsDatabaseIdentity);
