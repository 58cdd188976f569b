using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record BookableResourceDto(
    Guid Id,
    Guid OrganizationId,
    string Name,
    ResourceKind Kind,
    int Capacity,
    bool Active);

public record BookableResourceCreateDto(
    string Name,
    ResourceKind Kind,
    int Capacity);

/// <summary>
/// Every field is nullable, so an update may carry any subset; the create record instead requires
/// Name, Kind and Capacity.
/// </summary>
public record BookableResourceUpdateDto(
    string? Name,
    ResourceKind? Kind,
    int? Capacity,
    bool? Active);

/// <summary>
/// Resource id and kind are both nullable, while Quantity is always present.
/// </summary>
public record ServiceResourceRequirementDto(
    Guid? SpecificResourceId,
    ResourceKind? RequiredKind,
    int Quantity);

public record StaffEligibilityDto(
    Guid StaffUserId,
    string StaffDisplayName);

/// <summary>Org member with an eligible role for appointments (staff/admin), for pickers.</summary>
public record AppointmentStaffMemberDto(
    Guid UserId,
    string DisplayName,
    OrgRole RoleInOrg);

/// <summary>Org member with email, for organizer pickers (e.g. manual walk-in bookings).</summary>
public record AppointmentMemberDto(
    Guid UserId,
    string? DisplayName,
    string Email);
