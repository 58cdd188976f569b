/*
 * Pairs per-organization summary rows with their aggregate totals in one immutable record.
 */
using System.Collections.Generic;

namespace Cyvidex.Shared.Dtos;

public record AdminOrgsSummaryDto(
    IReadOnlyList<OrgSummaryRowDto> Orgs,
    OrgsTotalsDto Totals);
