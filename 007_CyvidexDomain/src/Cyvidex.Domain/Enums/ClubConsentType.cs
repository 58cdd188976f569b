namespace Cyvidex.Domain.Enums;

/// <summary>
/// Club consent kinds: CodeOfConduct is zero and Media is one.
/// </summary>
public enum ClubConsentType
{
    CodeOfConduct,
    Media,
}
