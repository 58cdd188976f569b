/*
 * Positional record summarising a treatment plan by id, title, status and start date.
 */
using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record PracticeTreatmentPlanSummaryDto(Guid Id, string Title, TreatmentPlanStatus Status, DateTimeOffset StartDate);
