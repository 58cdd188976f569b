namespace Cyvidex.Shared.Dtos;

/// <summary>Platform-wide summary counts.</summary>
public record PlatformStatsDto(
    int TotalGyms,
    int TotalUsers,
    int ActiveSubscriptions,
    int TotalTrainingPlans,
    int TotalNutritionPlans,
    IReadOnlyList<PlatformGymStatDto> Gyms,
    int ActiveUsers = 0);
