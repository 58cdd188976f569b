/*
 * Gathers an admin view of one member: the profile, the shared gyms, a workout count, the last
 * workout time and recent workouts and body metrics.
 */
namespace Cyvidex.Shared.Dtos;

public record MemberAdminDetailDto(
    UserDto User,
    IReadOnlyList<GymDto> SharedGyms,
    int TotalWorkouts,
    DateTimeOffset? LastWorkoutAt,
    IReadOnlyList<WorkoutSessionSummaryDto> RecentWorkouts,
    IReadOnlyList<BodyMetricDto> RecentBodyMetrics
);
