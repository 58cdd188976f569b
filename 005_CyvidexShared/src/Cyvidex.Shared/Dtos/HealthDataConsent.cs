/*
 * Holds whether one type of health-data consent is granted.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// GrantedAt is nullable, so it can be absent.
/// </summary>
public record HealthDataConsentDto(
    HealthDataConsentType ConsentType,
    bool Granted,
    DateTimeOffset? GrantedAt);
