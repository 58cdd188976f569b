/*
 * Input form of the intake, which nests the profile upsert record instead of the read record.
 */
namespace Cyvidex.Shared.Dtos;

public record PtIntakeUpsertDto(
    PtFitnessProfileUpsertDto Profile,
    bool ConsentGranted,
    Guid? PreferredTrainerUserId);
