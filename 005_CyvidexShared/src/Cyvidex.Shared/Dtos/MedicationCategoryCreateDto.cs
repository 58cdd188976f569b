/*
 * Immutable payload for creating a medication category; only the name and the order are
 * non-nullable.
 */
namespace Cyvidex.Shared.Dtos;

public record MedicationCategoryCreateDto(string Name, string? ColorHex, string? IconKey, int Order);
