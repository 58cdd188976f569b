/*
 * Carries one user's record, an optional profile, shared practices, treatment plans, and recent
 * notes and metrics.
 */
namespace Cyvidex.Shared.Dtos;

public record TherapistPatientDetailDto(
    UserDto User,
    PatientProfileDto? Profile,
    IReadOnlyList<GymDto> SharedPractices,
    IReadOnlyList<TreatmentPlanDto> TreatmentPlans,
    IReadOnlyList<MedicalNoteDto> RecentMedicalNotes,
    IReadOnlyList<BodyMetricDto> RecentBodyMetrics);
