/*
 * Fitness goals, numbered from WeightLoss at zero to Flexibility at five.
 */
namespace Cyvidex.Domain.Enums;

public enum FitnessGoal
{
    WeightLoss,
    MuscleGain,
    GeneralFitness,
    Endurance,
    Strength,
    Flexibility,
}
