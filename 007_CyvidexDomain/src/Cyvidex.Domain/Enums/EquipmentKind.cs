/*
 * Exercise equipment kinds, with None at zero and Bands last at seven.
 */
namespace Cyvidex.Domain.Enums;

public enum EquipmentKind
{
    None,
    Bodyweight,
    Barbell,
    Dumbbell,
    Kettlebell,
    Machine,
    Cable,
    Bands,
}
