/*
 * Exercise categories, implicitly numbered from Strength at zero to Medical at eight.
 */
namespace Cyvidex.Domain.Enums;

public enum ExerciseCategory
{
    Strength,
    Cardio,
    Mobility,
    HIIT,
    Yoga,
    Plyometric,
    Flexibility,
    Balance,
    Medical,
}
