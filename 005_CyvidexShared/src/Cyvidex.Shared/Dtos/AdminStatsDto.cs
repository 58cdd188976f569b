/*
 * Immutable snapshot of one gym's active members, trainers and managers, its training and
 * nutrition plan counts, and its recent members.
 */
using System;
using System.Collections.Generic;

namespace Cyvidex.Shared.Dtos;

public record AdminStatsDto(
    Guid GymId,
    string GymName,
    int ActiveMembers,
    int ActiveTrainers,
    int ActiveGymManagers,
    int TrainingPlansCount,
    int NutritionPlansCount,
    IReadOnlyList<RecentMemberDto> RecentMembers);
