/*
 * Pairs a user id with a display name, both required.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PracticeTherapistPickerDto(Guid UserId, string DisplayName);
