/*
 * Electrocardiogram classification results, with NotSet at zero and Unrecognized last at seven.
 */
namespace Cyvidex.Domain.Enums;

public enum ElectrocardiogramClassification
{
    NotSet,
    SinusRhythm,
    AtrialFibrillation,
    InconclusiveLowHeartRate,
    InconclusiveHighHeartRate,
    InconclusivePoorReading,
    InconclusiveOther,
    Unrecognized,
}
