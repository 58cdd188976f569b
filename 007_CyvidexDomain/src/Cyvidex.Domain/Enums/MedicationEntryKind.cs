namespace Cyvidex.Domain.Enums;

/// <summary>
/// Medication entry kinds, where Unknown comes last at three rather than at zero.
/// </summary>
public enum MedicationEntryKind
{
    Prescription,
    SelfMedication,
    DietarySupplement,
    Unknown,
}
