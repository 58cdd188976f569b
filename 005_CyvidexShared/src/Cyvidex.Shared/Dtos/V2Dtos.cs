/*
 * Positional records that carry service coverage, audit log entries and beauty intake profiles as
 * plain data, with value equality from the record type and no behavior of their own.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record ServiceCoverageDto(
    Guid BookableServiceId,
    bool Covered,
    Guid? MemberPackageId,
    string? PackageName);

public record AuditLogEntryDto(
    Guid Id,
    Guid? ActorUserId,
    string? ActorName,
    Guid? OrganizationId,
    string Action,
    string EntityType,
    Guid? EntityId,
    string? Summary,
    DateTimeOffset OccurredAt);

public record BeautyIntakeProfileDto(
    Guid MemberUserId,
    DateOnly? DateOfBirth,
    SkinType? SkinType,
    string? AllergiesNote,
    string? PreferencesNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);

/// <summary>
/// Has the same fields as BeautyIntakeProfileDto except MemberUserId, so the member is not part of
/// this payload.
/// </summary>
public record BeautyIntakeProfileUpsertDto(
    DateOnly? DateOfBirth,
    SkinType? SkinType,
    string? AllergiesNote,
    string? PreferencesNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);
