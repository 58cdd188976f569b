/*
 * Pairs a fitness profile with whether the member granted consent.
 */
namespace Cyvidex.Shared.Dtos;

public record GymIntakeDto(GymFitnessProfileDto Profile, bool ConsentGranted);
