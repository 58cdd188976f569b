/*
 * Positional record holding a patient's identity, join time, and counts of active plans and open
 * claims.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PracticePatientDto(Guid UserId, string DisplayName, string Email, DateTimeOffset JoinedAt, int ActiveTreatmentPlanCount, int OpenClaimCount);
