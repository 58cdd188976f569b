/*
 * The write-side intake pairs the all-nullable profile upsert with the consent flag.
 */
namespace Cyvidex.Shared.Dtos;

public record GymIntakeUpsertDto(GymFitnessProfileUpsertDto Profile, bool ConsentGranted);
