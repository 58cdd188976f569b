/*
 * These are the categories of wellness service; Massage is the first value, so it is the default.
 */
namespace Cyvidex.Domain.Enums;

public enum WellnessServiceCategory
{
    Massage,
    Facial,
    BodyTreatment,
    Hair,
    Nails,
    Other,
}
