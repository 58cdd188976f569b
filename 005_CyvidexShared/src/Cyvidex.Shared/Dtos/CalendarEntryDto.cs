/*
 * Record for one calendar item tied to an organization, giving its source, time span, optional
 * texts and a cancellation flag beside Status.
 */
using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record CalendarEntryDto(
    CalendarEntrySource Source,
    Guid Id,
    Guid OrganizationId,
    string OrganizationName,
    OrganizationKind OrganizationKind,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    string? Title,
    string? Subtitle,
    string? Status,
    bool IsCancelled);
