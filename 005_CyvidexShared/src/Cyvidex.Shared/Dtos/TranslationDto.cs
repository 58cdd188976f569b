/*
 * Immutable record holding one Value for an entity's Field in a given Locale.
 */
namespace Cyvidex.Shared.Dtos;

public record TranslationDto(
    Guid Id,
    string EntityType,
    Guid EntityId,
    string Field,
    string Locale,
    string Value
);
