/*
 * Immutable record describing one MFA factor, with a nullable creation time.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record MfaFactorDto(
    string Id,
    string Type,
    string Name,
    bool Confirmed,
    DateTimeOffset? CreatedAt);
