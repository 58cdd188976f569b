/*
 * Positional record holding one add-on's captured name, extra minutes and extra price in cents.
 */
namespace Cyvidex.Shared.Dtos;

public record AppointmentItemAddOnDto(
    Guid Id,
    Guid ServiceAddOnId,
    string? AddOnNameSnapshot,
    int AdditionalDurationMinutesSnapshot,
    long AdditionalPriceCentsSnapshot);
