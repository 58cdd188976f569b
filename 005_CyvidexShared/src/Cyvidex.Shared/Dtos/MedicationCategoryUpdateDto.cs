/*
 * Payload for updating a category: every field is nullable and defaults to null, so callers may
 * set only some of them.
 */
namespace Cyvidex.Shared.Dtos;

public record MedicationCategoryUpdateDto(string? Name = null, string? ColorHex = null, string? IconKey = null, int? Order = null);
