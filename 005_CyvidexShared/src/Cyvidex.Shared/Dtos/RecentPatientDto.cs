/*
 * Positional record with only a patient's id, display name and join time.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record RecentPatientDto(Guid UserId, string DisplayName, DateTimeOffset JoinedAt);
