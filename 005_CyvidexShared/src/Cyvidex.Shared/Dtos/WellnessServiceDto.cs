/*
 * Read model of a wellness service: the create fields plus its id, owner id, owner display name
 * and an Active flag.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WellnessServiceDto(
    Guid Id,
    Guid OwnerUserId,
    string OwnerDisplayName,
    string Name,
    string Description,
    WellnessServiceCategory Category,
    int DurationMinutes,
    int PriceCents,
    string Currency,
    bool Active);
