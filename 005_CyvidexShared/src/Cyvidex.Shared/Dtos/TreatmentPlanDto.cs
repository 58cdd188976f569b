/*
 * Immutable record of a treatment plan's editable fields, compared by value.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Dates, status and RowVersion may be null; RowVersion defaults to null when omitted.
/// </summary>
public record TreatmentPlanUpdateDto(string      Title,
                                     string      Description,
                                     string      Goal,
                                     DateTimeOffset? StartDate,
                                     DateTimeOffset? EndDate,
                                     TreatmentPlanStatus? Status,
                                     byte[]? RowVersion = null);
