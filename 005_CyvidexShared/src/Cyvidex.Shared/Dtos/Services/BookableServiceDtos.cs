/*
 * Positional records holding the input to create or change a bookable service, with price kept as
 * a long count of cents beside a currency string.
 */
namespace Cyvidex.Shared.Dtos;

public record BookableServiceCreateDto(
    string Name,
    string Description,
    string Category,
    int BaseDurationMinutes,
    long PriceCents,
    string Currency,
    int BufferBeforeMinutes,
    int BufferAfterMinutes
);

/// <summary>
/// Every member is nullable, and only this record carries Active.
/// </summary>
public record BookableServiceUpdateDto(
    string? Name,
    string? Description,
    string? Category,
    int? BaseDurationMinutes,
    long? PriceCents,
    string? Currency,
    int? BufferBeforeMinutes,
    int? BufferAfterMinutes,
    bool? Active
);
