/*
 * Immutable record of a trainer id with a display name and an email; all three are required.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PtTrainerDto(Guid TrainerUserId, string DisplayName, string Email);
