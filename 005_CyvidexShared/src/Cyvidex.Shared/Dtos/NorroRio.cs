/*
 * Holds one cycle entry as an immutable record.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// EndAt is nullable, so an entry can have only a start.
/// </summary>
public record CycleEntryDto(
    string ExternalId,
    CycleEntryType Type,
    DateTimeOffset StartAt,
    DateTimeOffset? EndAt,
    int CategoryCode);
