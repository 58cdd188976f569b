/*
 * Immutable records that carry an organisation's contact, address and social-link details, and a
 * patient's insurance, birth date, medical notes and emergency contact; every text field may be
 * null.
 */
using System;
using System.Collections.Generic;

namespace Cyvidex.Shared.Dtos;

public record OrgProfileUpdateDto(
    string? Email,
    string? Phone,
    string? Fax,
    string? WebsiteUrl,
    string? LogoUrl,
    string? AddressLine,
    string? City,
    string? PostalCode,
    string? Region,
    string? Country,
    IReadOnlyList<SocialLinkDto> SocialLinks);

public record PatientProfileDto(
    Guid UserId,
    string? InsuranceCarrier,
    string? InsuranceMemberId,
    DateOnly? DateOfBirth,
    string? AllergiesNote,
    string? ConditionsNote,
    string? EmergencyContactName,
    string? EmergencyContactPhone);
