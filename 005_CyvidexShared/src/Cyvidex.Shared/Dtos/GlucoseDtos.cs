using System.Text;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Запрос на подключение LibreLink: email, пароль, регион и флаг согласия, которые вводит сам пользователь.
/// </summary>
public record ConnectGlucoseRequest(
    string Email,
    string Password,
    string Region,
    bool Consent
)
{
    /// <summary>
    /// Replaces the record's default member printing so ToString hides Password; any new field must
    /// be appended here by hand.
    /// </summary>
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Email = ").Append(Email);
        builder.Append(", Password = ***");
        builder.Append(", Region = ").Append(Region);
        builder.Append(", Consent = ").Append(Consent);
        return true;
    }
}

/// <summary>
/// Предпочитаемая единица глюкозы пользователя.
/// </summary>
public record GlucoseUnitPreferenceDto(GlucoseUnit Unit);
