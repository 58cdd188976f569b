namespace Cyvidex.Domain.Enums;

/// <summary>
/// Beauty service kinds, implicitly numbered from Waxing at zero to FacialPeel at five.
/// </summary>
public enum BeautyService
{
    Waxing,
    LashBrow,
    Manicure,
    Pedicure,
    Makeup,
    FacialPeel,
}
