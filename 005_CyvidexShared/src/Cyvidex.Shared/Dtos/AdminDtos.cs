/*
 * Record shapes for membership packages: a full read view with its entitlements, an input for
 * creating one, and an update input whose nullable fields let a request carry only some values.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record MembershipPackageDto(
    Guid Id,
    Guid OrganizationId,
    string Name,
    string? Description,
    long PriceCents,
    string Currency,
    PackagePeriod BillingPeriod,
    string? StripePriceId,
    bool Active,
    IReadOnlyList<PackageEntitlementDto> Entitlements);

public record MembershipPackageCreateDto(
    string Name,
    string? Description,
    long PriceCents,
    string Currency,
    PackagePeriod BillingPeriod);

/// <summary>
/// BillingPeriod is not part of this shape, so an update through it cannot carry a period change.
/// </summary>
public record MembershipPackageUpdateDto(
    string? Name,
    string? Description,
    long? PriceCents,
    string? Currency,
    bool? Active);
