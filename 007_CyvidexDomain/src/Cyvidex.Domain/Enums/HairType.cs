namespace Cyvidex.Domain.Enums;

/// <summary>
/// Hair types, from Straight at zero to Coarse at five.
/// </summary>
public enum HairType
{
    Straight,
    Wavy,
    Curly,
    Coily,
    Fine,
    Coarse,
}
