/*
 * Record of the plan header fields an update supplies; only Name is non-nullable.
 */
namespace Cyvidex.Shared.Dtos;

public record MedicationPlanHeaderUpdateDto(
    string Name,
    string? Description,
    string? IssuingPractitionerName,
    string? IssuingOrganizationName,
    string? BmpVersion,
    DateTimeOffset? IssuedAt);
