namespace Cyvidex.Domain.Enums;

/// <summary>
/// Hair service kinds, from Cut at zero to Blowout at five.
/// </summary>
public enum HairService
{
    Cut,
    Colour,
    Styling,
    Treatment,
    Extensions,
    Blowout,
}
