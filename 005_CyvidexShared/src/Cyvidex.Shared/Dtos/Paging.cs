/*
 * Records for paging: a request is clamped by Normalised, Skip and PageSize then give the offset
 * and the count, and the result reports the total pages and whether more remain.
 */
using System;
using System.Collections.Generic;

namespace Cyvidex.Shared.Dtos;

public sealed record PagedRequest(
    int Page = 0,
    int PageSize = PagedRequest.DefaultPageSize,
    string? SortBy = null,
    SortDirection Direction = SortDirection.Ascending,
    string? Search = null)
{
    public const int DefaultPageSize = 25;
    public const int MaxPageSize = 200;

    /// <summary>
    /// For example, Page -3 with PageSize 500 becomes Page 0 with PageSize 200, PageSize 0 becomes
    /// 25, and a blank Search or SortBy becomes null.
    /// </summary>
    public PagedRequest Normalised() => this with
    {
        Page = Page < 0 ? 0 : Page,
        PageSize = PageSize < 1 ? DefaultPageSize : PageSize > MaxPageSize ? MaxPageSize : PageSize,
        Search = string.IsNullOrWhiteSpace(Search) ? null : Search.Trim(),
        SortBy = string.IsNullOrWhiteSpace(SortBy) ? null : SortBy.Trim(),
    };

    public int Skip => Page * PageSize;
}

public sealed record PagedResult<T>(
    IReadOnlyList<T> Items,
    int Page,
    int PageSize,
    long TotalCount)
{
    public static PagedResult<T> Empty(int page = 0, int pageSize = 25)
        => new(Array.Empty<T>(), page, pageSize, 0);

    /// <summary>
    /// For example, 51 items at 25 per page gives 3 pages, and a zero or negative total still
    /// reports 1 page.
    /// </summary>
    public int TotalPages => TotalCount <= 0 ? 1 : (int)Math.Ceiling(TotalCount / (double)PageSize);

    /// <summary>
    /// The 1L widens the product to long, so it cannot overflow int before the comparison with
    /// TotalCount.
    /// </summary>
    public bool HasMore => (Page + 1L) * PageSize < TotalCount;
}
