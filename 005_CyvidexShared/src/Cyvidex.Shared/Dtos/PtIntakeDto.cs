/*
 * Bundles a fitness profile with a consent flag and an optional preferred trainer.
 */
namespace Cyvidex.Shared.Dtos;

public record PtIntakeDto(
    PtFitnessProfileDto Profile,
    bool ConsentGranted,
    Guid? PreferredTrainerUserId);
