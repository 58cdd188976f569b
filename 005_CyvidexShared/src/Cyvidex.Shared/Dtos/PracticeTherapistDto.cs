/*
 * Positional record holding a therapist's identity, join time and active patient count.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PracticeTherapistDto(Guid UserId, string DisplayName, string Email, DateTimeOffset JoinedAt, int ActivePatientCount);
