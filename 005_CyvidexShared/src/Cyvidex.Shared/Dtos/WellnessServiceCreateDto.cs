/*
 * Carries the fields for creating a wellness service, with price as whole cents plus a currency
 * string.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WellnessServiceCreateDto(
    string Name,
    string Description,
    WellnessServiceCategory Category,
    int DurationMinutes,
    int PriceCents,
    string Currency);
