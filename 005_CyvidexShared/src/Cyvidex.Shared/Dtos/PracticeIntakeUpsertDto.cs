/*
 * Same shape as the intake record, but carries a profile upsert payload.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PracticeIntakeUpsertDto(
    PatientProfileUpsertDto Profile,
    bool ConsentGranted,
    Guid? PreferredTherapistUserId);
