/*
 * Holds per-user counts: the organization count is required and the five other counts are
 * nullable.
 */
namespace Cyvidex.Shared.Dtos;

public record DevUserStatsDto(
    int OrganizationCount,
    int? TrainerClientCount,
    int? TherapistPatientCount,
    int? AdminMemberCount,
    int? AuthoredPlanCount,
    int? CompletedWorkoutCount);
