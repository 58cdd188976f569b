namespace Cyvidex.Domain.Enums;

/// <summary>
/// Spa service kinds, from Massage at zero to Pedicure at five.
/// </summary>
public enum SpaService
{
    Massage,
    Facial,
    BodyTreatment,
    Sauna,
    Manicure,
    Pedicure,
}
