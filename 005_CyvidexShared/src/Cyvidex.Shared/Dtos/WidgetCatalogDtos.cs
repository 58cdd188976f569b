/*
 * Immutable records for widget catalog entries: layout sizes, optional raw JSON config, and
 * editable config fields with their choices.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Cyvidex.Shared.Dtos;

public record WidgetConfigFieldDto(
    string Key,
    string Label,
    string Type,
    string Default,
    IReadOnlyList<WidgetConfigOptionDto> Options);

public record WidgetCatalogEntryDto(
    string Type,
    JsonElement? Config,
    string Category,
    int DefaultW,
    int DefaultH,
    int MinW,
    int MinH,
    IReadOnlyList<WidgetConfigFieldDto>? ConfigFields = null);
