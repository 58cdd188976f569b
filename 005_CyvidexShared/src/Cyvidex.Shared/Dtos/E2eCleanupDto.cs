/*
 * Reports deleted row counts keyed by table name, plus a total row count.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record E2eCleanupResultDto(
    IReadOnlyDictionary<string, int> DeletedByTable,
    int TotalRows);
