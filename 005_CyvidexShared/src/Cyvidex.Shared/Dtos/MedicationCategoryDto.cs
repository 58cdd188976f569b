/*
 * Record carrying a medication category's name, color, icon key and sort order.
 */
namespace Cyvidex.Shared.Dtos;

public record MedicationCategoryDto(
    Guid Id,
    string Name,
    string ColorHex,
    string IconKey,
    int Order);
