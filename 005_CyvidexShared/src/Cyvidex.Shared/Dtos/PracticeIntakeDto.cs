/*
 * Pairs a patient profile with consent and an optional preferred therapist id.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PracticeIntakeDto(
    PatientProfileDto Profile,
    bool ConsentGranted,
    Guid? PreferredTherapistUserId);
