/*
 * Immutable positional records that carry membership data: per-period entitlements, a user's
 * assigned package, an assignment request, and an organization summary with usage counts.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record PackageEntitlementDto(Guid? BookableServiceId, string ServiceCategory, int QuantityPerPeriod);

public record MemberPackageDto(
    Guid Id,
    Guid OrganizationId,
    Guid UserId,
    string UserDisplayName,
    Guid MembershipPackageId,
    string MembershipPackageName,
    DateTimeOffset StartedAt,
    MemberPackageStatus Status);

public record AssignMemberPackageDto(Guid UserId, Guid MembershipPackageId);

/// <summary>
/// Used and Remaining are set by whoever builds the record; nothing here keeps them consistent with
/// QuantityPerPeriod.
/// </summary>
public record MembershipEntitlementSummaryDto(
    Guid? BookableServiceId,
    string ServiceName,
    string ServiceCategory,
    int QuantityPerPeriod,
    int Used,
    int Remaining);

/// <summary>
/// The package ids and period bounds are nullable, so a summary can exist without an assigned
/// package.
/// </summary>
public record MembershipSummaryDto(
    Guid OrganizationId,
    Guid? MemberPackageId,
    Guid? MembershipPackageId,
    string PackageName,
    DateTimeOffset? PeriodStart,
    DateTimeOffset? PeriodEnd,
    IReadOnlyList<MembershipEntitlementSummaryDto> Entitlements);
