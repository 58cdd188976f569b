/*
 * Immutable records for treatment plans and their sessions: full read shapes, plus slimmer create
 * shapes that leave out the ids, status, therapist and organization fields.
 */
using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// A null EndDate means the plan has no end date. SessionCount holds a plain number rather than the
/// sessions themselves.
/// </summary>
public record TreatmentPlanDto(
    Guid Id,
    Guid PatientUserId,
    Guid TherapistUserId,
    string TherapistDisplayName,
    Guid OrganizationId,
    string Title,
    string Description,
    string Goal,
    DateTimeOffset StartDate,
    DateTimeOffset? EndDate,
    TreatmentPlanStatus Status,
    int SessionCount);

public record TreatmentPlanSessionDto(
    Guid Id,
    Guid TreatmentPlanId,
    DateTimeOffset SessionDate,
    int DurationMinutes,
    Guid AttendingTherapistUserId,
    string AttendingTherapistDisplayName,
    string ProgressNotes,
    string ExercisesPerformed);

/// <summary>
/// Holds only the session's own content; neither the plan id nor the attending therapist is part of
/// this record.
/// </summary>
public record TreatmentPlanSessionCreateDto(
    DateTimeOffset SessionDate,
    int DurationMinutes,
    string ProgressNotes,
    string ExercisesPerformed);

public record TreatmentPlanCreateDto(
    string Title,
    string Description,
    string Goal,
    DateTimeOffset StartDate,
    DateTimeOffset? EndDate);
