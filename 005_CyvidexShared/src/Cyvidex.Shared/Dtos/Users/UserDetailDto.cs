/*
 * Immutable record describing one achievement, with its tier taken from the domain AchievementTier
 * enum.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record AchievementDto(
    Guid Id,
    string Slug,
    string Title,
    string Description,
    string IconKey,
    AchievementTier Tier,
    string Criterion);
