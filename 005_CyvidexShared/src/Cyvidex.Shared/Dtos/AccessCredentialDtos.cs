using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>One row in the signed-in user's "Day Passes" list.</summary>
public record MyDayPassDto(
    Guid Id,
    string OptionName,
    DateTimeOffset? ValidFrom,
    DateTimeOffset? ValidTo,
    DayPassStatus Status,
    Guid? CredentialId);

/// <summary>One row in the admin "Day Passes" table.</summary>
public record AdminDayPassDto(
    Guid Id,
    string BuyerEmail,
    string OptionName,
    DateTimeOffset? ValidFrom,
    DateTimeOffset? ValidTo,
    DayPassStatus Status,
    int AmountCents,
    string Currency);

/// <summary>Input used to swap an access credential.</summary>
public record SwapCredentialDto(
    AccessCredentialType Type,
    string RawValue);
