/*
 * Per-gym summary pairing the gym's identity and slug with member and trainer counts.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PlatformGymStatDto(
    Guid GymId,
    string GymName,
    string Slug,
    int MembersCount,
    int TrainersCount);
