/*
 * Lists the editable wellness service fields for an update, including Active, each nullable so
 * that any subset can be sent.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WellnessServiceUpdateDto(
    string? Name,
    string? Description,
    WellnessServiceCategory? Category,
    int? DurationMinutes,
    int? PriceCents,
    string? Currency,
    bool? Active);
