/*
 * Describes one patient as a flat summary row with plan and note counts and a nullable
 * last-session time.
 */
namespace Cyvidex.Shared.Dtos;

public record TherapistPatientSummaryDto(
    Guid UserId,
    string DisplayName,
    string? Email,
    Guid OrganizationId,
    string OrganizationName,
    int ActiveTreatmentPlanCount,
    int OpenMedicalNoteCount,
    DateTimeOffset? LastSessionAt);
