namespace Cyvidex.Domain.Enums;

/// <summary>
/// Skin types, from Normal at zero to Sensitive at four.
/// </summary>
public enum SkinType
{
    Normal,
    Dry,
    Oily,
    Combination,
    Sensitive,
}
